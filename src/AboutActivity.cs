/*
 * Shows an About screen with the installed package's version name and code, a fixed text of
 * release notes, and a Close button that ends the activity. OnCreate and OnConfigurationChanged
 * run the same sequence: inflate the About layout, look the views up with SetFindView, then fill
 * them and wire the button in SetEvent. SetEvent uses the fields that SetFindView sets, so that
 * order matters. Each step logs and swallows its own exceptions instead of failing the activity.
 */
using System;
using Android.Util;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Hardware;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Locations;
using Android.Media;
using Android.Webkit;

namespace AirScreen
{

    /// <summary>
    /// Listing Orientation and ScreenSize in ConfigurationChanges stops the system from recreating
    /// the activity on rotation, so OnConfigurationChanged below is called instead and has to
    /// rebuild the views itself.
    /// </summary>
    [Activity(Label = "AirScreen [About]", MainLauncher = false,
              Icon = "@drawable/AirScreen_Icon", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AboutActivity : Activity
    {
        //画面部品
        TextView txtVersion;
        TextView txtInfo;
        Button btnClose;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout is set outside the try block, so a failure here is not caught and logged
            // like the later steps.
            SetContentView(Resource.Layout.About);

            try
            {
                /************************************************************************/
                //画面の向きをセンサーに従って設定
                /************************************************************************/
                RequestedOrientation = (Android.Content.PM.ScreenOrientation.FullSensor);

                //View Interface
                SetFindView();

                //イベント処理
                SetEvent();
            }
            catch(System.Exception ex)
            {
                // After logging, execution goes on to hide the action bar, so that step runs
                // whether or not the setup succeeded.
                Log.Error("AirScreen", "onCreate Error. ex:" + ex.Message + ", StackTrace:" + ex.StackTrace);
            }

            /************************************************************************/
            //アクションバーを消す
            /************************************************************************/
            this.ActionBar.Hide();
        }

        //**********************
        //** View の取得
        //**********************
        protected void SetFindView()
        {
            try
            {
                // If an id is missing from the layout, FindViewById returns null and the field
                // stays null; the failure then shows up in SetEvent, which catches and logs it.
                txtVersion = this.FindViewById<TextView>(Resource.Id.txtVersion);
                txtInfo = this.FindViewById<TextView>(Resource.Id.txtInfo);
                btnClose = this.FindViewById<Button>(Resource.Id.btnClose);
            }
            catch(System.Exception ex)
            {
                Log.Error("AirScreen", "setFindView Error. ex:" + ex.Message + ", StackTrace:" + ex.StackTrace);
            }
        }

        //**********************
        //** 初期化
        //**********************
        protected void SetEvent()
        {
            try
            {
                /***********************************************/
                // Event
                /***********************************************/
                btnClose.Click += Event_Click_Close;

                /***********************************************/
                // Version取得
                /***********************************************/
                var versionName = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                // Both values come from a PackageInfo lookup for this app's own package, with
                // flags 0 asking for no extra data.
                var versionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode;
                txtVersion.Text = "Version : " + versionName + "  Rev ; " + versionCode;

                // The release notes are a fixed string in the code, not read from resources, so
                // they change only when this text is edited.
                txtInfo.Text = "2017/06/17  Ver1.0.1\n"
                             + "  WakeLock部修正, About画面整理\n"
                             + "\n"
                             + "2017/06/16  Ver1.0.0\n"
                             + "  リリース";

                /***********************************************/
                // 初期Focus設定
                /***********************************************/
                btnClose.Focusable = true;
                // FocusableInTouchMode lets RequestFocus take effect even in touch mode, so the
                // Close button gets the initial focus.
                btnClose.FocusableInTouchMode = true;
                btnClose.RequestFocus();
            }
            catch(System.Exception ex)
            {
                Log.Error("AirScreen", "SetEvent Error. ex:" + ex.Message + ", StackTrace:" + ex.StackTrace);
            }
        }
        

        /******************************************************************/
        // 画面回転処理(View interface 設定含む)
        /******************************************************************/
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            try
            {
                base.OnConfigurationChanged(newConfig);

                // Inflating the layout again replaces every view, which leaves the old fields and
                // the click handler on the old button pointing at discarded views; SetFindView and
                // SetEvent must run again to bind and wire the new ones.
                SetContentView(Resource.Layout.About);

                //View Interface
                SetFindView();

                //イベント処理
                SetEvent();
            }
            catch (System.Exception ex)
            {
                Log.Error("AirScreen", "OnConfigurationChanged Error. ex:" + ex.Message + ", StackTrace:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// The try block is empty, so Finish always runs and closes the About screen.
        /// </summary>
        void Event_Click_Close(object sender, System.EventArgs e)
        {
            try
            {
            }
            finally
            {
                Finish();
            }
        }
    }
}
