#pragma warning disable 1591

namespace AirScreen {
	
	
	/// <summary>
	///  All resources for this application.  The resources are grouped by type into nested classes and referred to in code as
	///  <code>Resource.<em>group</em>.<em>identifier</em></code>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int AirScreen_Icon = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Costom_Button_Green = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int Costom_Button_Line = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int Costom_Button_Main = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int Costom_Button_Red = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int Costom_Button_Setting = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int Costom_Button_Yellow = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int Disconnect = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int Icon = 2130837512;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f06001a
			public const int btnAbout = 2131099674;
			
			// aapt resource value: 0x7f060037
			public const int btnCancel = 2131099703;
			
			// aapt resource value: 0x7f06000f
			public const int btnClose = 2131099663;
			
			// aapt resource value: 0x7f060007
			public const int btnLine1 = 2131099655;
			
			// aapt resource value: 0x7f06000e
			public const int btnLine2 = 2131099662;
			
			// aapt resource value: 0x7f060036
			public const int btnSave = 2131099702;
			
			// aapt resource value: 0x7f060019
			public const int btnSetting = 2131099673;
			
			// aapt resource value: 0x7f060017
			public const int btnSignal_Green = 2131099671;
			
			// aapt resource value: 0x7f060015
			public const int btnSignal_Red = 2131099669;
			
			// aapt resource value: 0x7f060016
			public const int btnSignal_Yellow = 2131099670;
			
			// aapt resource value: 0x7f060011
			public const int imgAirScreen = 2131099665;
			
			// aapt resource value: 0x7f060002
			public const int imgAirScreen_Icon = 2131099650;
			
			// aapt resource value: 0x7f060004
			public const int linearLayout3 = 2131099652;
			
			// aapt resource value: 0x7f060008
			public const int linearLayout4 = 2131099656;
			
			// aapt resource value: 0x7f06000d
			public const int linearLayout5 = 2131099661;
			
			// aapt resource value: 0x7f06000b
			public const int linearLayout6 = 2131099659;
			
			// aapt resource value: 0x7f060000
			public const int linearLayout_AboutMain = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int linearLayout_AboutMain_H = 2131099649;
			
			// aapt resource value: 0x7f060035
			public const int linearLayout_Button_H = 2131099701;
			
			// aapt resource value: 0x7f060034
			public const int linearLayout_Button_V = 2131099700;
			
			// aapt resource value: 0x7f060012
			public const int linearLayout_Flipper = 2131099666;
			
			// aapt resource value: 0x7f060029
			public const int linearLayout_Host = 2131099689;
			
			// aapt resource value: 0x7f060038
			public const int linearLayout_Host_Addr = 2131099704;
			
			// aapt resource value: 0x7f060039
			public const int linearLayout_Host_Port = 2131099705;
			
			// aapt resource value: 0x7f060010
			public const int linearLayout_Image = 2131099664;
			
			// aapt resource value: 0x7f06002f
			public const int linearLayout_Local = 2131099695;
			
			// aapt resource value: 0x7f06003a
			public const int linearLayout_Local_Addr = 2131099706;
			
			// aapt resource value: 0x7f06003b
			public const int linearLayout_Local_Port = 2131099707;
			
			// aapt resource value: 0x7f060028
			public const int linearLayout_Main = 2131099688;
			
			// aapt resource value: 0x7f060018
			public const int linearLayout_Setting = 2131099672;
			
			// aapt resource value: 0x7f060014
			public const int linearLayout_Signal = 2131099668;
			
			// aapt resource value: 0x7f06001b
			public const int linearLayout_Status = 2131099675;
			
			// aapt resource value: 0x7f06001c
			public const int linearLayout_Status1 = 2131099676;
			
			// aapt resource value: 0x7f060021
			public const int linearLayout_Status2 = 2131099681;
			
			// aapt resource value: 0x7f06000a
			public const int scrollView1 = 2131099658;
			
			// aapt resource value: 0x7f06002d
			public const int space1 = 2131099693;
			
			// aapt resource value: 0x7f060003
			public const int textView1 = 2131099651;
			
			// aapt resource value: 0x7f06002a
			public const int textView2 = 2131099690;
			
			// aapt resource value: 0x7f060009
			public const int textView3 = 2131099657;
			
			// aapt resource value: 0x7f06002e
			public const int textView4 = 2131099694;
			
			// aapt resource value: 0x7f060030
			public const int textView5 = 2131099696;
			
			// aapt resource value: 0x7f060032
			public const int textView6 = 2131099698;
			
			// aapt resource value: 0x7f060006
			public const int txtCopyright = 2131099654;
			
			// aapt resource value: 0x7f06002b
			public const int txtHostAddress = 2131099691;
			
			// aapt resource value: 0x7f06002c
			public const int txtHostPortNo = 2131099692;
			
			// aapt resource value: 0x7f06000c
			public const int txtInfo = 2131099660;
			
			// aapt resource value: 0x7f060033
			public const int txtLocalPortNo = 2131099699;
			
			// aapt resource value: 0x7f060031
			public const int txtMulticastAddress = 2131099697;
			
			// aapt resource value: 0x7f060025
			public const int txtStatus_HostAddress = 2131099685;
			
			// aapt resource value: 0x7f060024
			public const int txtStatus_HostAddressInfo = 2131099684;
			
			// aapt resource value: 0x7f060027
			public const int txtStatus_HostPort = 2131099687;
			
			// aapt resource value: 0x7f060026
			public const int txtStatus_HostPortInfo = 2131099686;
			
			// aapt resource value: 0x7f060023
			public const int txtStatus_HostStatus = 2131099683;
			
			// aapt resource value: 0x7f060022
			public const int txtStatus_HostStatusInfo = 2131099682;
			
			// aapt resource value: 0x7f060020
			public const int txtStatus_ImageSize = 2131099680;
			
			// aapt resource value: 0x7f06001f
			public const int txtStatus_ImageSizeInfo = 2131099679;
			
			// aapt resource value: 0x7f06001e
			public const int txtStatus_Rate = 2131099678;
			
			// aapt resource value: 0x7f06001d
			public const int txtStatus_RateInfo = 2131099677;
			
			// aapt resource value: 0x7f060005
			public const int txtVersion = 2131099653;
			
			// aapt resource value: 0x7f060013
			public const int viewFlipper = 2131099667;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public const int About = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Main = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int Setting = 2130903042;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Raw {
			
			// aapt resource value: 0x7f040000
			public const int buzzer = 2130968576;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f050001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f050000
			public const int Hello = 2131034112;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
