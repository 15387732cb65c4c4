/*
 * Runs the app's single screen. It receives image frames and signal states from a host over UDP,
 * shows the latest frame and colours the background by the signal, and sends signal-button presses
 * and a once-per-second registration back to the host. OnCreate loads settings from pref.json,
 * lists the network adapters, binds views and starts two timers. A 50 ms System.Timers.Timer tick
 * reads signal packets, plays the buzzer, registers with the host and reconnects, while a 5 ms
 * System.Threading.Timer runs ScreenCapture to decode image packets. Both timers and the UI thread
 * share the socket field, guarded by ThreadSafeLock_SocketSend, and the decoded bitmap, guarded by
 * ThreadSafeLock_ImageGet. OnActivityResult saves settings returned by the Setting screen and
 * rebuilds the connection, and OnDestroy stops the timers, the socket and the sound in turn.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Net;
using Android.Net.Wifi;

using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using System.Timers;
using System.Diagnostics;
using System.Text;

namespace AirScreen
{
    /// <summary>
    /// With ConfigurationChanges set to Orientation and ScreenSize, a rotation calls
    /// OnConfigurationChanged instead of recreating the activity, so the socket, both timers and
    /// the decoded bitmap live on across rotations.
    /// </summary>
    [Activity(Label = "AirScreen", MainLauncher = true, Icon = "@drawable/AirScreen_Icon"
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

    public class MainActivity : Android.App.Activity
    {
        #region クラス変数
        
        /// <summary>
        /// Current host, multicast and port settings. They start from the defaults in OnCreate, are
        /// overwritten from pref.json and from the Setting screen, and are read by both timers on
        /// background threads.
        /// </summary>
        private clsSettingData setting;
        /// <summary>
        /// Frame counter; ScreenCapture calls FrameCount once per pass that finds queued image
        /// data. OnDestroy nulls it so capture passes stop counting.
        /// </summary>
        private clsFrameRateCalculation Rate_ImageGetLate;
        /// <summary>
        /// The UDP connection, or null when not connected; the status tick treats null as the cue
        /// to reconnect on its next once-per-second check.
        /// </summary>
        private clsConnect_Socket socket;
        private Button btnSignal_Red;
        private Button btnSignal_Yellow;
        private Button btnSignal_Green;
        private Button btnSetting;
        private Button btnAbout;
        private TextView txtStatus_FrameRate;
        private TextView txtStatus_ImageSize;
        private TextView txtStatus_HostStatus;
        private TextView txtStatus_HostAddress;
        private TextView txtStatus_HostPort;
        private ImageView imgAirScreen;

        /// <summary>
        /// The flipper changes page on swipes over layout_Image; layout_Flipper's background
        /// carries the signal colour.
        /// </summary>
        private ViewFlipper flipper;
        private LinearLayout layout_Flipper;
        private LinearLayout layout_Image;
        /// <summary>
        /// Touch-down coordinates kept until the finger lifts; only index 0 is written and read.
        /// </summary>
        private float[] mflrBuf_PosX = new float[2];
        private float[] mflrBuf_PosY = new float[2];

        /// <summary>
        /// Eight slide animations built once in OnCreate and not rebuilt on rotation, since they
        /// are not bound to a view.
        /// </summary>
        private Android.Views.Animations.Animation anmIn_FromLeft;
        private Android.Views.Animations.Animation anmOut_ToLeft;
        private Android.Views.Animations.Animation anmIn_FromRight;
        private Android.Views.Animations.Animation anmOut_ToRight;
        private Android.Views.Animations.Animation anmIn_FromTop;
        private Android.Views.Animations.Animation anmOut_ToTop;
        private Android.Views.Animations.Animation anmIn_FromButtom;
        private Android.Views.Animations.Animation anmOut_ToButtom;

        /// <summary>
        /// Serves as the request code for the Setting screen and also as a 100 ms value for sleeps
        /// and for the capture timer's first delay.
        /// </summary>
        private const int RESULTCODE = 100;

        /// <summary>
        /// Appended as the last byte of every frame this activity sends and passed to the socket
        /// constructor; OnCreate sets it to 0x04.
        /// </summary>
        private byte mbytUDP_LastCode;
        /// <summary>
        /// Last signal code received from the host; the tick maps 150, 151 and 152 to green, yellow
        /// and red, and -1 means nothing received yet.
        /// </summary>
        private int mintSignal_NowStatus = -1;
        /// <summary>
        /// Signal code the buzzer last accounted for; a local button press also writes the code it
        /// sent here, so the host's echo of that press stays silent.
        /// </summary>
        private int mintSignal_NowStatus_Buf = -1;
        /// <summary>
        /// Timer that calls ScreenCapture every 5 ms once a connection has been initialized.
        /// </summary>
        private System.Threading.Timer threadTimer_StatusCheck;
        /// <summary>
        /// True while the capture timer should keep running; ScreenCapture's finally stops the
        /// timer when this is false.
        /// </summary>
        private bool mbolThreadTimer_StopFlg;
        /// <summary>
        /// True only while a ScreenCapture callback is executing; OnDestroy waits on it before
        /// disposing the timer.
        /// </summary>
        private bool mbolThreadTimer_AliveFlg;
        private int mintOrientationIndex;
        /// <summary>
        /// Set first in OnDestroy; afterwards the tick no longer re-enables itself and capture
        /// errors are no longer logged.
        /// </summary>
        private bool mbolProgramFinish;
        /// <summary>
        /// Drives timStatusCheck_Tick every 50 ms.
        /// </summary>
        private System.Timers.Timer timStatusCheck;
        /// <summary>
        /// True from a local signal-button press until the next signal packet from the host,
        /// holding back the buzzer in the meantime.
        /// </summary>
        private bool mbolSignal_Change;
        /// <summary>
        /// TickCount value at or after which the next once-per-second connection check runs;
        /// starting at 0 lets the first tick run it.
        /// </summary>
        private long mlngLastCheckTickCount;
        /// <summary>
        /// Adapters found in OnCreate; the address of entry 1 is reported to the host in each
        /// registration frame.
        /// </summary>
        private List<NetworkAdapterStatus> mlstAdapter;

        /// <summary>
        /// Taken around every send and every socket creation or teardown, so these steps from the
        /// UI thread and the status tick do not interleave.
        /// </summary>
        private object ThreadSafeLock_SocketSend = new object();
        /// <summary>
        /// Guards the replacement of mbmpGetImage by the capture thread.
        /// </summary>
        private object ThreadSafeLock_ImageGet = new object();

        /// <summary>
        /// Latest decoded frame, written on the capture thread, shown by the UI thread and disposed
        /// in OnDestroy.
        /// </summary>
        private Bitmap mbmpGetImage;
        /// <summary>
        /// Frame size taken from the size code of the last image packet; 0 x 0 until the first one,
        /// and shown by the tick as "W x H".
        /// </summary>
        private int mintImageSize_Width = 0;
        private int mintImageSize_Height = 0;
        /// <summary>
        /// Id returned by SoundPool.Load for the buzzer sound, played when the host reports a
        /// signal change.
        /// </summary>
        private int mintSoundID;
        private SoundPool soundPlayer_Signal;
        private AudioManager audioManager;
        /// <summary>
        /// Held for as long as a socket exists: acquired in UDP_ConnectionCheck and released in
        /// UDP_ConnectionDisconnect.
        /// </summary>
        private WifiManager.MulticastLock multicastLock;

        #endregion

        #region 公開データ型定義
        /// <summary>
        /// Pairs an adapter name with its address; OnCreate builds one per index from two parallel
        /// arrays.
        /// </summary>
        public struct NetworkAdapterStatus
        {
            public string strAdapterName;
            public IPAddress IPAddress;
        }

        /// <summary>
        /// Numeric codes 10 and 11; UDP_ConnectionCheck passes the literal 10 as the first socket
        /// constructor argument.
        /// </summary>
        public enum enum_TCP
        {
            enum_TCP_UDP_Client = 10,
            enum_UDP_Server = 11
        }
        #endregion

        #region Activity
        /// <summary>
        /// Activity　破棄イベント
        /// </summary>
        protected override void OnDestroy()
        {
            // Counts the 10 ms waits spent on the capture callback below.
            int i = 0;
            base.OnDestroy();
            try
            {
                // Set before anything is torn down, so the tick's finally leaves its timer
                // disabled and ScreenCapture's catch and finally skip logging and timer changes.
                mbolProgramFinish = true;
                // ScreenCapture checks this for null and then skips frame counting.
                Rate_ImageGetLate = null;

                if (timStatusCheck != null)
                {
                    // Closing and disabling stops further ticks; a tick already running finishes,
                    // and its finally sees mbolProgramFinish and does not re-enable.
                    timStatusCheck.Close();
                    timStatusCheck.AutoReset = false;
                    timStatusCheck.Enabled = false;
                }

                // Disconnecting first leaves socket null, and every capture pass then does nothing
                // because it checks socket for null before touching the queue.
                UDP_ConnectionDisconnect();

                if (threadTimer_StatusCheck != null)
                {
                    // Lowering the flag and calling Change(-1, -1) stop further callbacks before
                    // the wait below.
                    mbolThreadTimer_StopFlg = false;
                    threadTimer_StatusCheck.Change(-1, -1);
                    // Loops at least 30 times and keeps going while a callback is still running,
                    // with sWaitTime(10) waiting about 10 ms each time, so disposal comes at least
                    // about 300 ms later and never during a running callback.
                    for (; mbolThreadTimer_AliveFlg || i < 30; i++)
                    {
                        sWaitTime(10);
                    }
                    threadTimer_StatusCheck.Dispose();
                    threadTimer_StatusCheck = null;
                }

                // The bitmap is disposed only after the capture timer has been stopped and waited
                // on.
                if (mbmpGetImage != null)
                {
                    mbmpGetImage.Dispose();
                    mbmpGetImage = null;
                }

                if (soundPlayer_Signal != null)
                {
                    soundPlayer_Signal.Release();
                }

                if (audioManager != null)
                {
                    audioManager.Dispose();
                }

                // The lock objects are cleared last, after the socket and timers that lock on them
                // have been shut down.
                ThreadSafeLock_SocketSend = null;
                ThreadSafeLock_ImageGet = null;

                Android.Util.Log.Info(
                        "AirScreen",
                        "<<<<< AirScreen Finish >>>>>"
                    );
            }
            catch (Exception ex)
            {
                // Any failure is logged and the remaining teardown steps are skipped.
                Android.Util.Log.Error(
                        "AirScreen",
                        "onDestroy Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// Activity　生成イベント
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout must be set before setFindView looks up the views.
            SetContentView(Resource.Layout.Main);

            try
            {
                // Reads the executing assembly's version only for the start-up log line.
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                Android.Util.Log.Info(
                        "AirScreen",
                        "AirScreen Program Initialize Start---- - Version "
                            + ver.FileMajorPart.ToString() + "." + ver.FileMinorPart.ToString() + "." + ver.FileBuildPart.ToString()
                    );

                // FullSensor allows all four rotations; because of ConfigurationChanges each
                // rotation arrives at OnConfigurationChanged.
                RequestedOrientation = ScreenOrientation.FullSensor;
                Android.Content.Res.Configuration Config = Resources.Configuration;
                // Sets mintOrientationIndex before SetEvent and the swipe handler read it.
                setOrientation(Config);

                // Defaults that stay in force when pref.json is missing or unreadable.
                setting = new clsSettingData(
                        "192.168.13.2"
                        , 60000
                        , "239.0.0.1"
                        , 60001
                        , 0
                    );

                try
                {
                    // pref.json is written by OnActivityResult. A missing file or bad JSON throws
                    // into the catch below, leaving the defaults in place.
                    IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

                    using (IsolatedStorageFileStream isolatedStream = isolatedStorage.OpenFile("pref.json", FileMode.Open))
                    {
                        using (StreamReader sr = new StreamReader(isolatedStream))
                        {
                            clsSettingData_File ReadData = JsonConvert.DeserializeObject<clsSettingData_File>(sr.ReadToEnd());

                            // Fields are copied one by one onto the existing settings instance.
                            setting.HostAddress = ReadData.HostAddress;
                            setting.HostPortNo = ReadData.HostPortNo;
                            setting.MulticastAddress = ReadData.MulticastAddress;
                            setting.LocalPortNo = ReadData.LocalPortNo;
                            setting.UseNetworkIndex = ReadData.UseNetworkIndex;
                        }
                    }
                }
                catch
                {
                    Android.Util.Log.Error(
                        "AirScreen",
                        "Setting File Read Error"
                    );
                }

                Rate_ImageGetLate = new clsFrameRateCalculation();

                string[] strAdapterName = null;
                IPAddress[] IPAddr = null;
                clsNetworkAdapterCheck cNetWork = new clsNetworkAdapterCheck();
                bool bolRet;

                // Fills parallel arrays of adapter names and addresses and returns false on
                // failure.
                bolRet = cNetWork.NetworkAdaputer_Check(
                            ref strAdapterName,
                            ref IPAddr
                        );
                // On failure a dialog is shown whose OK button finishes the activity, while the
                // rest of OnCreate continues with mlstAdapter left null.
                if (bolRet == false)
                {
                    Android.Util.Log.Error(
                        "AirScreen",
                        "AirScreen Network Adapter Get Error"
                    );

                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("AirScreen Error");
                    alert.SetMessage("AirScreen Network Adapter Get Error");
                    alert.SetIcon(Resource.Drawable.Icon);
                    alert.SetPositiveButton("OK", (sender, Arg) =>
                    {
                        this.Finish();
                    });
                    alert.Show();
                }
                else
                {
                    mlstAdapter = new List<NetworkAdapterStatus>();
                    // One entry per name, with the address taken from the same index.
                    for (int i = 0; i < strAdapterName.Length; i++)
                    {
                        NetworkAdapterStatus Adapter;
                        Adapter = new NetworkAdapterStatus();

                        Adapter.strAdapterName = strAdapterName[i];
                        Adapter.IPAddress = IPAddr[i];
                        mlstAdapter.Add(Adapter);
                    }
                }

                // -1 means no signal received yet: the tick paints the background black and the
                // frame-rate text is drawn light.
                mintSignal_NowStatus = -1;
                mintSignal_NowStatus_Buf = -1;

                // Views must be found before handlers are attached and before SetStatusControl
                // writes their text.
                setFindView();
                SetEvent();
                setAnimations();

                SetStatusControl();

                // Shows the app icon until the first frame arrives; the tick puts it back whenever
                // there is no connected socket.
                imgAirScreen.SetImageResource(Resource.Drawable.AirScreen_Icon);

                // A pool with one stream on the music stream, loaded with the buzzer sound at
                // priority 1.
                soundPlayer_Signal = new SoundPool(1, Android.Media.Stream.Music, 0);
                mintSoundID = soundPlayer_Signal.Load(this, Resource.Raw.buzzer, 1);

                audioManager = (AudioManager)GetSystemService(Context.AudioService);

                // Keeps the screen on while this activity is in front.
                Window.AddFlags(WindowManagerFlags.KeepScreenOn);
                
                /* UDP Connection */
                mbytUDP_LastCode = (byte)0x04;

                // Interval 50 ms with AutoReset, but each tick disables the timer on entry and
                // re-enables it in finally, so ticks never overlap. The timer starts before any
                // socket exists, which the tick handles by reconnecting.
                timStatusCheck = new System.Timers.Timer();
                timStatusCheck.Elapsed += new ElapsedEventHandler(timStatusCheck_Tick);
                timStatusCheck.Interval = 50;
                timStatusCheck.AutoReset = true;
                timStatusCheck.Enabled = true;

                // Drops any old socket, waits 100 ms, connects and starts the capture timer.
                SocetConnect_Initialize(true);

                Android.Util.Log.Info(
                        "AirScreen",
                        "AirScreen Program Initialize Comlete. <<<<< AirScreen Start >>>>>"
                    );
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "onCreate Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
            
            // Sits outside the try, so the action bar is hidden even if initialization threw.
            ActionBar.Hide();
        }

        /// <summary>
        /// Setting画面からの戻り値受け取りイベント
        /// </summary>
        /// <param name="requestCode">初期値100 独自に決める</param>
        /// <param name="resultCode">結果コード</param>
        /// <param name="data">受け取りデータ</param>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            try
            {
                // Only the Setting screen's result, launched with RESULTCODE, is handled; a
                // cancelled result leaves settings and the connection unchanged.
                if (MainActivity.RESULTCODE == requestCode)
                {
                    if (resultCode == global::Android.App.Result.Ok)
                    {
                        // Replaces the whole settings object with the one returned in the intent
                        // extra.
                        setting = data.GetParcelableExtra("setting") as clsSettingData;

                        // The plain file form of the settings is serialized to JSON and written
                        // over pref.json, which the next OnCreate reads back.
                        clsSettingData_File JsonData = new clsSettingData_File(
                                setting.HostAddress,
                                setting.HostPortNo,
                                setting.MulticastAddress,
                                setting.LocalPortNo,
                                setting.UseNetworkIndex
                            );

                        string Json = JsonConvert.SerializeObject(JsonData);

                        IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                        using (IsolatedStorageFileStream isolatedStream = isolatedStorage.CreateFile("pref.json"))
                        {
                            using (StreamWriter sw = new StreamWriter(isolatedStream))
                            {
                                sw.Write(Json);
                            }
                        }

                        // The toast is posted to the UI thread.
                        this.RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, "Setting Data Save", ToastLength.Short).Show();
                        });

                        // Refreshes the host and port texts, then rebuilds the socket so the new
                        // addresses and ports take effect.
                        SetStatusControl();

                        SocetConnect_Initialize(true);
                    }

                    // The keep-screen-on flag is added again whenever the Setting screen returns,
                    // whether or not it returned OK.
                    Window.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "Socket_Connect",
                        "OnActivityResult Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace
                    );
            }
        }
        #endregion

        #region Eventハンドラ
        /// <summary>
        /// コントロールの紐付けを行う
        /// </summary>
        protected void setFindView()
        {
            try
            {
                // Ids come from the Main layout. This runs again after rotation reloads that
                // layout, so these fields always point at the views on screen.
                btnSignal_Red = FindViewById<Button>(Resource.Id.btnSignal_Red);
                btnSignal_Yellow = FindViewById<Button>(Resource.Id.btnSignal_Yellow);
                btnSignal_Green = FindViewById<Button>(Resource.Id.btnSignal_Green);
                btnSetting = FindViewById<Button>(Resource.Id.btnSetting);
                btnAbout = FindViewById<Button>(Resource.Id.btnAbout);

                txtStatus_FrameRate = FindViewById<TextView>(Resource.Id.txtStatus_Rate);
                txtStatus_ImageSize = FindViewById<TextView>(Resource.Id.txtStatus_ImageSize);
                txtStatus_HostStatus = FindViewById<TextView>(Resource.Id.txtStatus_HostStatus);
                txtStatus_HostAddress = FindViewById<TextView>(Resource.Id.txtStatus_HostAddress);
                txtStatus_HostPort = FindViewById<TextView>(Resource.Id.txtStatus_HostPort);

                imgAirScreen = FindViewById<ImageView>(Resource.Id.imgAirScreen);
      
                flipper = FindViewById<ViewFlipper>(Resource.Id.viewFlipper);
                layout_Flipper = FindViewById<LinearLayout>(Resource.Id.linearLayout_Flipper);
                layout_Image = FindViewById<LinearLayout>(Resource.Id.linearLayout_Image);

            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "setFindView Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// 各コントロールのイベント処理を登録
        /// </summary>
        protected void SetEvent()
        {
            try
            {
                // All three signal buttons share one handler, which tells them apart by Id.
                btnSignal_Green.Click += Event_Click_SignalChange;
                btnSignal_Yellow.Click += Event_Click_SignalChange;
                btnSignal_Red.Click += Event_Click_SignalChange;

                btnSetting.Click += Event_Click_Setting;
                btnAbout.Click += Event_Click_About;

                // Swipes are detected on the image layout and flip the flipper.
                layout_Image.Touch += Event_Touch_Flipper;

                // Both orientations use CenterCrop; any other index leaves the scale type from the
                // layout.
                switch (mintOrientationIndex)
                {
                    /* Portrait */
                    case 0:
                        imgAirScreen.SetScaleType(ImageView.ScaleType.CenterCrop);
                        break;

                    /* Landscape */
                    case 1:
                        imgAirScreen.SetScaleType(ImageView.ScaleType.CenterCrop);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "SetEvent Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// 現在の方向を取得
        /// </summary>
        /// <param name="_config"></param>
        private void setOrientation(Android.Content.Res.Configuration _config)
        {
            try
            {
                // Any orientation other than landscape, including undefined, counts as portrait
                // (index 0).
                switch (_config.Orientation)
                {
                    case Android.Content.Res.Orientation.Portrait:
                        mintOrientationIndex = 0;
                        break;
                    case Android.Content.Res.Orientation.Landscape:
                        mintOrientationIndex = 1;
                        break;
                    default:
                        mintOrientationIndex = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "setOrientation Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// フリッパーのアニメーションのセット
        /// </summary>
        protected void setAnimations()
        {
            // Each in-animation is paired with the out-animation to the opposite side; the swipe
            // handler chooses a pair by swipe direction.
            anmIn_FromLeft = getIn_FromLeft_Animation();
            anmOut_ToLeft = getOut_ToLeft_Animation();

            anmIn_FromRight = getIn_FromRight_Animation();
            anmOut_ToRight = getOut_ToRight_Animation();

            anmIn_FromTop = getIn_FromTop_Animation();
            anmOut_ToTop = getOut_ToTop_Animation();

            anmIn_FromButtom = getIn_FromButtom_Animation();
            anmOut_ToButtom = getOut_ToButtom_Animation();
        }

        /// <summary>
        /// アニメーション取得
        /// </summary>
        /// <returns></returns>
        private Android.Views.Animations.Animation getIn_FromLeft_Animation()
        {
            // The arguments are from-X, to-X, from-Y and to-Y as fractions of the parent size, so
            // X going from -1.0 to 0 slides the view in from one parent width to the left over 500
            // ms.
            Android.Views.Animations.Animation inFromLeft = new TranslateAnimation(
                    Dimension.RelativeToParent, -1.0f, Dimension.RelativeToParent, 0.0f,
                    Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f
                );

            inFromLeft.Duration = 500;

            return inFromLeft;
        }

        private Android.Views.Animations.Animation getOut_ToLeft_Animation()
        {
            // X going from 0 to -1.0 slides the view out by one parent width to the left.
            Android.Views.Animations.Animation outToLeft = new TranslateAnimation(
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, -1.0f,
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f
                );

            outToLeft.Duration = 500;

            return outToLeft;
        }

        private Android.Views.Animations.Animation getIn_FromRight_Animation()
        {
            // Starts one parent width to the right and slides to its resting place.
            Android.Views.Animations.Animation inFromRight = new TranslateAnimation(
                Dimension.RelativeToParent, 1.0f, Dimension.RelativeToParent, 0.0f,
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f
                );

            inFromRight.Duration = 500;

            return inFromRight;
        }

        private Android.Views.Animations.Animation getOut_ToRight_Animation()
        {
            // Slides the view out by one parent width to the right.
            Android.Views.Animations.Animation outToRight = new TranslateAnimation(
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 1.0f,
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f
                );

            outToRight.Duration = 500;

            return outToRight;
        }

        private Android.Views.Animations.Animation getIn_FromTop_Animation()
        {
            // Y going from -1.0 to 0 brings the view down from one parent height above.
            Android.Views.Animations.Animation inFromTop = new TranslateAnimation(
                    Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f,
                    Dimension.RelativeToParent, -1.0f, Dimension.RelativeToParent, 0.0f
                );

            inFromTop.Duration = 500;

            return inFromTop;
        }

        private Android.Views.Animations.Animation getOut_ToTop_Animation()
        {
            // Y going from 0 to -1.0 moves the view up and out.
            Android.Views.Animations.Animation outToTop = new TranslateAnimation(
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f,
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, -1.0f
                );

            outToTop.Duration = 500;

            return outToTop;
        }

        private Android.Views.Animations.Animation getIn_FromButtom_Animation()
        {
            // Starts one parent height below and slides up into place.
            Android.Views.Animations.Animation inFromButtom = new TranslateAnimation(
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f,
                Dimension.RelativeToParent, 1.0f, Dimension.RelativeToParent, 0.0f
                );

            inFromButtom.Duration = 500;

            return inFromButtom;
        }

        private Android.Views.Animations.Animation getOut_ToButtom_Animation()
        {
            // Moves the view down and out by one parent height.
            Android.Views.Animations.Animation outToButtom = new TranslateAnimation(
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f,
                Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 1.0f
                );

            outToButtom.Duration = 500;

            return outToButtom;
        }

        /// <summary>
        /// 画面回転アプリケーションの再生成を防ぐ
        /// </summary>
        /// <param name="newConfig">コンフィグ情報</param>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            try
            {
                base.OnConfigurationChanged(newConfig);

                // The orientation index is updated first so SetEvent and later swipes use the new
                // one.
                setOrientation(newConfig);
                // Reloading the layout creates new views, so the lookups, handlers and status
                // texts are redone; the flipper page and image show their layout defaults until
                // the next frame and tick.
                SetContentView(Resource.Layout.Main);

                setFindView();
                SetEvent();

                SetStatusControl();
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "OnConfigurationChanged Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// 信号ボタン押下イベント
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">パラメータ</param>
        private void Event_Click_SignalChange(Object sender, EventArgs e)
        {
            // Frame layout: byte 0 is the header 0x02, byte 1 the signal code and byte 2
            // mbytUDP_LastCode.
            byte[] bytSendData = new byte[3];
            string strErrMsg = null;

            try
            {
                Button btn = sender as Button;

                /* ヘッダ */
                switch (btn.Id)
                {
                    // Green sends 150, Yellow 151 and Red 152, while any other Id leaves 0. For
                    // example, Red with the default last code sends {0x02, 152, 0x04}.
                    case Resource.Id.btnSignal_Green:
                        bytSendData[1] = (byte)150;
                        break;
                    case Resource.Id.btnSignal_Yellow:
                        bytSendData[1] = (byte)151;
                        break;
                    case Resource.Id.btnSignal_Red:
                        bytSendData[1] = (byte)152;
                        break;
                }

                /* コネクションチェック */
                bytSendData[0] = (byte)0x02;
                bytSendData[2] = mbytUDP_LastCode;

                // Without a socket nothing is sent and no signal state changes.
                if (socket != null)
                {
                    // The lock keeps this send apart from the tick's registration sends and from
                    // socket replacement.
                    lock(ThreadSafeLock_SocketSend)
                    {
                        /* ソケット情報送信 */
                        socket.SendMessage(bytSendData, ref strErrMsg, setting.HostAddress, setting.HostPortNo);
                    }
                    // A non-null strErrMsg after SendMessage is treated as a failed send and
                    // logged.
                    if (strErrMsg != null)
                    {
                        Android.Util.Log.Error(
                                "AirScreen",
                                strErrMsg
                            );
                    }
                    else
                    {
                        // The three bytes are logged as decimal numbers joined without separators,
                        // for example "21524".
                        Android.Util.Log.Info(
                                "AirScreen",
                                "AirScreen Signal Change[ ID:" + btn.Id.ToString() + "]. Send Data : " + bytSendData[0].ToString() + bytSendData[1].ToString() + bytSendData[2].ToString()
                            );
                    }

                    // Set even when the send reported an error. It marks a local change as pending
                    // and records the sent code as the buzzer baseline, so the host's echo of it
                    // plays no sound.
                    mbolSignal_Change = true;
                    mintSignal_NowStatus_Buf = bytSendData[1];
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                    "AirScreen",
                    "Event_Click_SignalChange Error. ex:" + ex.Message.ToString() + ", StackTrace" + ex.StackTrace
                );
            }
        }

        /// <summary>
        /// 設定ボタン押下イベント
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">パラメータ</param>
        private void Event_Click_Setting(Object sender, EventArgs e)
        {
            try
            {
                /* 設定画面表示 */
                Intent intent = new Intent(this, typeof(SettingActivity));

                // The settings travel as a parcelable; the edited copy comes back through
                // OnActivityResult under the same RESULTCODE.
                intent.PutExtra("setting", (IParcelable)setting);

                StartActivityForResult(intent, MainActivity.RESULTCODE);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                    "AirScreen",
                    "Event_Click_Setting Error. ex:" + ex.Message.ToString() + ", StackTrace" + ex.StackTrace
                );
            }
        }

        /// <summary>
        /// Aboutボタン押下イベント
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">パラメータ</param>
        private void Event_Click_About(Object sender, EventArgs e)
        {
            try
            {
                /* About画面表示 */
                Intent intent = new Intent(this, typeof(AboutActivity));
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                    "AirScreen",
                    "Event_Click_About Error. ex:" + ex.Message.ToString() + ", StackTrace" + ex.StackTrace
                );
            }
        }

        /// <summary>
        /// フリッパーの動作設定
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">パラメータ</param>
        private void Event_Touch_Flipper(Object sender, View.TouchEventArgs e)
        {
            try
            {
                // Masking strips the pointer-index bits; only down and up are handled, and moves
                // are ignored.
                switch ((e.Event.Action & MotionEventActions.Mask))
                {
                    case MotionEventActions.Down:
                        // Only the first pointer's coordinates are used.
                        mflrBuf_PosX[0] = e.Event.GetX(0);
                        mflrBuf_PosY[0] = e.Event.GetY(0);
                        break;

                    case MotionEventActions.Up:

                        switch (mintOrientationIndex)
                        {
                            // Portrait expects a horizontal swipe of more than 300 px that ends
                            // within 150 px of the start height. For example, down at (800, 500)
                            // and up at (450, 560): 450 + 300 = 750 < 800 and 350 < 560 < 650, so
                            // this is a left swipe and the next page slides in from the right.
                            case 0:

                                /* 左スライド */
                                if (e.Event.GetX(0) + 300 < mflrBuf_PosX[0] 
                                    && (mflrBuf_PosY[0] - 150) < e.Event.GetY(0) && e.Event.GetY(0) < (mflrBuf_PosY[0] + 150))
                                {
                                    flipper.InAnimation = anmIn_FromRight;
                                    flipper.OutAnimation = anmOut_ToLeft;
                                    flipper.ShowNext();
                                }
                                /* 右スライド */
                                else if (mflrBuf_PosX[0] < e.Event.GetX(0) - 300 
                                    && (mflrBuf_PosY[0] - 150) < e.Event.GetY(0) && e.Event.GetY(0) < (mflrBuf_PosY[0] + 150))
                                {
                                    flipper.InAnimation = anmIn_FromLeft;
                                    flipper.OutAnimation = anmOut_ToRight;
                                    flipper.ShowNext();
                                }
                                break;

                            // Landscape expects a vertical swipe with the same limits. For
                            // example, down at y = 900 and up at y = 500: 800 < 900, an upward
                            // swipe, so the next page rises from the bottom.
                            case 1:

                                /* 上スライド */
                                if (e.Event.GetY(0) + 300 < mflrBuf_PosY[0] 
                                    && (mflrBuf_PosX[0] - 150) < e.Event.GetX(0) && e.Event.GetX(0) < (mflrBuf_PosX[0] + 150))
                                {
                                    // Every direction calls ShowNext; the direction only chooses
                                    // the animation pair.
                                    flipper.InAnimation = anmIn_FromButtom;
                                    flipper.OutAnimation = anmOut_ToTop;
                                    flipper.ShowNext();
                                }
                                /* 下スライド */
                                else if (mflrBuf_PosY[0] < e.Event.GetY(0) - 300
                                    && (mflrBuf_PosX[0] - 150) < e.Event.GetX(0) && e.Event.GetX(0) < (mflrBuf_PosX[0] + 150))
                                {
                                    flipper.InAnimation = anmIn_FromTop;
                                    flipper.OutAnimation = anmOut_ToButtom;
                                    flipper.ShowNext();
                                }
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                    "AirScreen",
                    "TouchEvent_OnTouch Error. ex:" + ex.Message.ToString() + ", StackTrace" + ex.StackTrace
                );
            }
        }
        #endregion

        #region 処理関数
        /// <summary>
        /// ステータス画面の状態に応じて表示変更を行う
        /// </summary>
        private void SetStatusControl()
        {
            // Runs on the UI thread because callers include background paths such as
            // OnActivityResult.
            try
            {
                    /* 非同期実行 */
                    this.RunOnUiThread(() =>
                    {
                        // Shows the host address and port from the current settings.
                        txtStatus_HostAddress.Text = setting.HostAddress;
                        txtStatus_HostPort.Text = setting.HostPortNo.ToString();

                        // With an active signal the background is coloured, so the frame-rate text
                        // turns dark; otherwise the background is black and the text near-white.
                        switch (mintSignal_NowStatus)
                        {
                            case 150:
                            case 151:
                            case 152:
                                /* 色を反転 */
                                txtStatus_FrameRate.SetTextColor(Android.Graphics.Color.Argb(255, 10, 10, 10));
                                break;
                            default:
                                /* 未接続 */
                                txtStatus_FrameRate.SetTextColor(Android.Graphics.Color.Argb(255, 240, 240, 240));
                                break;
                        }
                    }
                );
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "SetStatusControl Error. ex:" + ex.Message.ToString() + ", StackTrace" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// ソケット通信初期化処理
        /// </summary>
        private void SocetConnect_Initialize(bool _Connection)
        {
            try
            {
                // The flag is lowered first so a running capture timer stops itself in its finally
                // before the socket is torn down.
                mbolThreadTimer_StopFlg = false;

                UDP_ConnectionDisconnect();

                // The 100 ms pause gives an in-flight capture pass time to finish after the
                // disconnect.
                System.Threading.Thread.Sleep(MainActivity.RESULTCODE);

                // Passing false only tears down the connection.
                if (_Connection == true)
                {
                    // A failure is reported, but the capture timer still starts and the tick
                    // retries the connection each second while socket is null.
                    if (UDP_ConnectionCheck() == false)
                    {
                        this.RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, "UDP Connection Error", ToastLength.Long).Show();
                        });

                        Android.Util.Log.Error(
                                "AirScreen",
                                "UDP Connection Error"
                            );
                    }

                    // The flag is raised before the timer is created so the first callback does
                    // not stop it.
                    mbolThreadTimer_StopFlg = true;
                    // First callback after 100 ms, then every 5 ms (1000 / 200); the field is
                    // overwritten with this new timer.
                    threadTimer_StatusCheck = new System.Threading.Timer(new TimerCallback(this.ScreenCapture)
                                                      , null
                                                      , MainActivity.RESULTCODE
                                                      , 1000 / 200
                                                    );
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "SocetConnect_Initialize Error. ex:" + ex.Message.ToString() + ", StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// UDP接続可能かチェックする関数
        /// </summary>
        /// <returns>True: 接続可能　False: 接続不可能</returns>
        private bool UDP_ConnectionCheck()
        {
            // The localEndPoint and IP locals start out as null and IPAddress.Any.
            IPEndPoint localEndPoint = null;
            IPAddress IP = IPAddress.Any;

            // The status tick and the UI thread both replace the socket, so each replacement runs
            // whole under the send lock.
            lock (ThreadSafeLock_SocketSend)
            try
            {
                // Any previous socket and multicast lock are dropped first; Monitor locks are
                // re-entrant, so taking the send lock again inside is allowed.
                UDP_ConnectionDisconnect();

                /* MultiCast対応 */
                WifiManager Manager = (WifiManager)GetSystemService(Context.WifiService);
                // A multicast lock is needed on Android Wi-Fi, or multicast packets addressed to
                // this device are filtered out. It is held with the socket and released with it.
                multicastLock = Manager.CreateMulticastLock("AirScreen");
                // With reference counting, each Acquire here is balanced by the single Release in
                // UDP_ConnectionDisconnect.
                multicastLock.SetReferenceCounted(true);
                multicastLock.Acquire();

                // Listens on every local address at the configured local port.
                localEndPoint = new IPEndPoint(IPAddress.Any, setting.LocalPortNo);
                // The constructor gets the literal 10, the multicast address, the host port, 0,
                // the last-code byte and the local endpoint.
                socket = new clsConnect_Socket(
                        10
                        , setting.MulticastAddress
                        , setting.HostPortNo
                        , 0
                        , mbytUDP_LastCode
                        , localEndPoint
                    );

                // Only when ConnectStart returns without throwing does the method report success.
                socket.ConnectStart();

                return true;
            }
            catch(Exception ex)
            {
                // On any failure the user is told to check settings and the partial socket and
                // multicast lock are released; socket is then null, so the tick retries a second
                // later.
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Connect Error. Please Setting Check", ToastLength.Long).Show();
                });

                Android.Util.Log.Error(
                        "AirScreen",
                        "UDP_ConnectionCheck Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace
                    );
                UDP_ConnectionDisconnect();
                return false;
            }
        }

        /// <summary>
        /// UDP接続切断処理
        /// </summary>
        private void UDP_ConnectionDisconnect()
        {
            // Does nothing when no socket or lock is held, so callers run it unconditionally
            // before connecting.
            lock (ThreadSafeLock_SocketSend)
            try
            {
                if (socket != null)
                {
                    // Stops the connection, disposes it and nulls the field; null is what makes
                    // the tick reconnect.
                    socket.DisConnectStart();

                    socket.Dispose();
                    socket = null;
                }

                if (multicastLock != null)
                {
                    // Balances the Acquire made in UDP_ConnectionCheck.
                    multicastLock.Release();
                    multicastLock = null;
                }
            }
            catch(Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "UDP_ConnectionDisconnect Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace
                    );
            }
        }

        /// <summary>
        /// タイマ割り込みによる制御
        /// </summary>
        /// <param name="_status">状態管理用(今回は未使用)</param>
        public void ScreenCapture(Object _status)
        {
            try
            {
                // Raised for the whole callback and cleared in finally; OnDestroy waits on it.
                mbolThreadTimer_AliveFlg = true;

                if (socket != null)
                {
                    // Each call decodes at most one packet, so at a 5 ms period that is up to
                    // about 200 per second.
                    if (0 != socket.mQueue_SocketData_Image.Count)
                    {
                        byte[] bytSocketData_Image = null;

                        socket.mQueue_SocketData_Image.TryDequeue(out bytSocketData_Image);

                        // Packets shorter than the 10-byte header are skipped but still count
                        // toward the frame rate below.
                        if (bytSocketData_Image != null && bytSocketData_Image.Length >= 10)
                        {
                            Stopwatch sw = new System.Diagnostics.Stopwatch();

                            sw.Restart();

                            byte byt = bytSocketData_Image[0];

                            // Only header 0x01 is decoded; other packets are dropped.
                            if (byt == 0x01)
                            {
                                int width = 0;
                                int height = 0;

                                /* 画像サイズ取得 */
                                byt = bytSocketData_Image[1];
                                // The size code maps to a square frame: 35, 50 and 65 give 350,
                                // 500 and 650 pixels, and any other code gives 350.
                                switch (byt)
                                {
                                    case (byte)35:
                                        width = 350;
                                        height = 350;
                                        break;
                                    case (byte)50:
                                        width = 500;
                                        height = 500;
                                        break;
                                    case (byte)65:
                                        width = 650;
                                        height = 650;
                                        break;
                                    default:
                                        width = 350;
                                        height = 350;
                                        break;
                                }

                                // On a size change the stop flag is lowered, the bitmap is
                                // reallocated and a new capture timer is assigned.
                                if (width != mintImageSize_Width || height!=mintImageSize_Height)
                                {
                                    mintImageSize_Width = width;
                                    mintImageSize_Height = height;

                                    mbolThreadTimer_StopFlg = false;
                                    System.Threading.Thread.Sleep(MainActivity.RESULTCODE);

                                    if (mbmpGetImage != null)
                                    {
                                        mbmpGetImage.Dispose();
                                    }
                                    // Allocated at the new size as RGB565; the decode step below
                                    // replaces this field with the decoded bitmap.
                                    mbmpGetImage = Bitmap.CreateBitmap(width, height, Bitmap.Config.Rgb565);

                                    mbolThreadTimer_StopFlg = true;
                                    threadTimer_StatusCheck = new System.Threading.Timer(new TimerCallback(this.ScreenCapture)
                                                                      , null
                                                                      , MainActivity.RESULTCODE
                                                                      , 1000 / 200
                                                                    );
                                }

                                // Bytes 7, 6 and 5 are formatted as hex and parsed in base 16, so
                                // the payload length is a 24-bit value stored low byte first at
                                // offset 5. For example, [5]=0x10, [6]=0x27, [7]=0x00 gives
                                // "002710", which is 10000.
                                string strBuf = bytSocketData_Image[7].ToString("X2")
                                              + bytSocketData_Image[6].ToString("X2")
                                              + bytSocketData_Image[5].ToString("X2");
                                
                                int intDataSize = Convert.ToInt32(strBuf, 16);

                                // The payload starts at offset 10 and must fit in the received
                                // packet, while extra trailing bytes are ignored. For example, a
                                // 10,010-byte packet can carry at most 10,000 payload bytes; a
                                // larger size throws, is logged by the catch, and the frame is
                                // dropped.
                                if (intDataSize > bytSocketData_Image.Length - 10)
                                {
                                    throw new InvalidDataException(
                                            "Image Data Size Unmatch. DataSize : " + intDataSize.ToString()
                                                + ", Receive : " + bytSocketData_Image.Length.ToString()
                                        );
                                }

                                // Copies exactly the declared payload into its own buffer for
                                // decoding.
                                byte[] bytDecodeData = new byte[intDataSize];

                                Array.ConstrainedCopy(bytSocketData_Image, 10, bytDecodeData, 0, intDataSize);

                                // Decoding runs under this lock, and the result replaces
                                // mbmpGetImage, whose previous bitmap is then disposed. The UI
                                // thread reads that field when it sets the image.
                                lock (ThreadSafeLock_ImageGet)
                                {
                                    MemoryStream ms = new MemoryStream(bytDecodeData);
                                    Bitmap bmpPrevious = mbmpGetImage;

                                    // BitmapFactory.DecodeStream returns null for data it cannot
                                    // decode, in which case the field holds null.
                                    mbmpGetImage = BitmapFactory.DecodeStream(ms);
                                    if (bmpPrevious != null)
                                    {
                                        bmpPrevious.Dispose();
                                    }
                                    
                                    ms.Close();
                                }
                                
                                Android.Util.Log.Info(
                                            "AirScreen",
                                            "[Debug Log] Image Get. Time : " + sw.ElapsedMilliseconds.ToString() + "ms, DataSize : "+ intDataSize.ToString()
                                                + ", hex : " + strBuf
                                        );

                                // Posted asynchronously, so the UI reads the field when it runs
                                // and may show a later frame's bitmap.
                                this.RunOnUiThread(() =>
                                {
                                    imgAirScreen.SetImageBitmap(mbmpGetImage);
                                }
                                );
                                /* Controlの処理待ち見返りUI Thread停止なのでQueueデータはためない */

                                Android.Util.Log.Info(
                                        "AirScreen",
                                        "[Debug Log] View Comp. Time : " + sw.ElapsedMilliseconds.ToString() + "ms"
                                    );

                                sw.Stop();
                            }
                        }

                        // If five or more packets are still queued after this pass, all of them
                        // are discarded so the display jumps to live data instead of lagging. For
                        // example, with 7 queued all 7 are dropped and the next pass waits for new
                        // data.
                        if (5 <= socket.mQueue_SocketData_Image.Count)
                        {
                            byte[] bytSoketData_ImageBuf;
                            bytSoketData_ImageBuf = null;

                            while (socket.mQueue_SocketData_Image.Count != 0)
                            {
                                socket.mQueue_SocketData_Image.TryDequeue(out bytSoketData_ImageBuf);
                            }

                            Android.Util.Log.Info(
                                                "AirScreen",
                                                "Queue Image Delete"
                                );
                        }

                        // Counted once for every pass that found queued data, whether or not it
                        // decoded.
                        if (this.Rate_ImageGetLate != null)
                        {
                            this.Rate_ImageGetLate.FrameCount();

                            Android.Util.Log.Info(
                                                "AirScreen",
                                                "Frame Rate : " + this.Rate_ImageGetLate.Get_FrameLate.ToString()
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only while the program is running; shutdown errors stay
                // silent.
                if (mbolProgramFinish == false)
                {
                    Android.Util.Log.Error(
                            "AirScreen",
                            "ImageCheck Error.ex:" + ex.Message.ToString() + " StackTrace: " + ex.StackTrace
                        );
                }
            }
            finally
            {
                // When the stop flag has been lowered the current timer is halted with Change(-1,
                // -1), unless the program is finishing, in which case OnDestroy stops it itself.
                if (mbolProgramFinish == true || mbolThreadTimer_StopFlg == false || threadTimer_StatusCheck == null)
                {
                    if (mbolProgramFinish == false)
                    {
                        threadTimer_StatusCheck.Change(-1, -1);
                    }
                }

                // Cleared last, signalling OnDestroy that no callback is running.
                mbolThreadTimer_AliveFlg = false;
            }
        }

        /// <summary>
        /// ステータスチェック処理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void timStatusCheck_Tick(object source, ElapsedEventArgs e)
        {
            // SendMessage reports a send failure through strErrMsg.
            string strErrMsg = null;

            try
            {
                // Disabled on entry and re-enabled in finally, so the 50 ms runs from the end of
                // one tick to the start of the next.
                timStatusCheck.Enabled = false;

                if (socket != null)
                {
                    /* 信号変更受信データ取得 */
                    if (socket.mQueue_SocketData.Count != 0)
                    {
                        byte[] bytSocketData = null;
                        
                        // Takes at most one signal packet per tick, roughly 20 per second.
                        socket.mQueue_SocketData.TryDequeue(out bytSocketData);

                        if (bytSocketData != null)
                        {
                            /* ヘッダー 0x02信号反映データ */
                            if (bytSocketData[0] == (byte)0x02)
                            {
                                // Only 3-byte frames are accepted; other lengths are logged and
                                // ignored.
                                if (bytSocketData.Length == 3)
                                {
                                    // Any value is stored, but only 150 to 152 map to colours.
                                    mintSignal_NowStatus = bytSocketData[1];

                                    // A packet from the host clears the pending local press so the
                                    // buzzer check below can compare.
                                    mbolSignal_Change = false;

                                    // The first packet seeds the baseline so no buzzer sounds at
                                    // start-up.
                                    if (mintSignal_NowStatus_Buf == -1)
                                    {
                                        mintSignal_NowStatus_Buf = mintSignal_NowStatus;
                                    }
                                }
                                else
                                {
                                    Android.Util.Log.Warn(
                                            "AirScreen",
                                            "Signal Data Receive. Data Count Unmatch"
                                        );
                                }
                            }
                        }
                    }
                }

                // The background is repainted from the current status on every tick.
                this.RunOnUiThread(() =>
                {
                    switch (mintSignal_NowStatus)
                    {
                        case 150:
                            layout_Flipper.SetBackgroundColor(Android.Graphics.Color.Green);
                            break;
                        case 151:
                            layout_Flipper.SetBackgroundColor(Android.Graphics.Color.Yellow);
                            break;
                        case 152:
                            layout_Flipper.SetBackgroundColor(Android.Graphics.Color.Red);
                            break;
                        default:
                            layout_Flipper.SetBackgroundColor(Android.Graphics.Color.Black);
                            break;
                    }
                });

                /* 信号色変化通知 */
                if (mintSignal_NowStatus != mintSignal_NowStatus_Buf && mbolSignal_Change == false)
                {
                    // The buzzer plays when the host reports a status different from the baseline
                    // and no local press is pending. The baseline is updated first, so each change
                    // sounds once; for example, baseline 150 and host 152 plays once and sets the
                    // baseline to 152.
                    mintSignal_NowStatus_Buf = mintSignal_NowStatus;
                    // Only the Normal ringer mode plays the sound; silent and vibrate skip it.
                    RingerMode Ringer = audioManager.RingerMode;

                    switch (Ringer)
                    {
                        case RingerMode.Normal:
                            soundPlayer_Signal.Play(mintSoundID, 1.0f, 1.0f, 1, 0, 1.0f);
                            break;
                    }
                }

                // The block below runs about once per second, gated on TickCount.
                long intTick = System.Environment.TickCount;

                if (mlngLastCheckTickCount <= intTick)
                {
                    // Schedules the next check 1000 ms from now.
                    mlngLastCheckTickCount = intTick + 1000;

                    if (socket != null)
                    {
                        // While connected, a registration frame is sent each second.
                        if (socket.ConnectCheck() == true)
                        {
                            IPAddress IPAddr = IPAddress.Any;

                            // Uses the second adapter's address, or IPAddress.Any when fewer than
                            // two adapters were found.
                            if (2 <= mlstAdapter.Count)
                            {
                                IPAddr = mlstAdapter[1].IPAddress;
                            }

                            /* 端末登録状況送信 */
                            string strEntryData = "," + Android.OS.Build.Manufacturer + " " + Android.OS.Build.Model + ","
                                                      + IPAddr + ","
                                                      + setting.LocalPortNo + ",";
                            // The string begins and ends with a comma. Those two bytes are
                            // overwritten with the 0x06 header and the last-code byte, so ",Maker
                            // M,addr,60001," goes out as 0x06 "Maker M,addr,60001" followed by the
                            // last code.
                            byte[] bytEntry = System.Text.Encoding.UTF8.GetBytes(strEntryData);
                            bytEntry[0] = (byte)0x06;
                            bytEntry[bytEntry.Length - 1] = mbytUDP_LastCode;

                            // Same lock as the button sends and socket replacement.
                            lock (ThreadSafeLock_SocketSend)
                            {
                                socket.SendMessage(bytEntry, ref strErrMsg, setting.HostAddress, setting.HostPortNo);
                            }

                            if (strErrMsg != null)
                            {
                                Android.Util.Log.Error(
                                        "AirScreen",
                                        strErrMsg
                                    );
                            }
                        }
                        else
                        {
                            // When the host reports not connected, the user is told and the socket
                            // is dropped; a null socket leads to a reconnect on the next check.
                            this.RunOnUiThread(() =>
                            {
                                Toast.MakeText(this, "Host Disconnect Status. Connection Disconnect", ToastLength.Long).Show();
                            });

                            Android.Util.Log.Warn(
                                    "AirScreen",
                                    "Host Disconnect Status. Connection Disconnect."
                                );
                            UDP_ConnectionDisconnect();
                        }
                    }

                    else
                    {
                        // With no socket, a connection is attempted once per second.
                        if (UDP_ConnectionCheck() == false)
                        {
                            this.RunOnUiThread(() =>
                            {
                                Toast.MakeText(this, "UDP Connection Error", ToastLength.Long).Show();
                            });

                            Android.Util.Log.Error(
                                    "AirScreen",
                                    "UDP Connection Error"
                                );
                        }
                    }
                }

                // The status texts are refreshed on every tick; the icon replaces the image
                // whenever the socket is missing or reports not connected.
                this.RunOnUiThread(() =>
                {
                    txtStatus_FrameRate.Text = this.Rate_ImageGetLate.Get_FrameLate.ToString();
                    txtStatus_ImageSize.Text = this.mintImageSize_Width.ToString()
                                                + " x " + this.mintImageSize_Height.ToString();

                    if (socket != null)
                    {
                        if (socket.ConnectCheck() == true)
                        {
                            txtStatus_HostStatus.Text = "Connect";
                        }
                        else
                        {
                            txtStatus_HostStatus.Text = "Error";
                            imgAirScreen.SetImageResource(Resource.Drawable.AirScreen_Icon);
                        }
                    }
                    else
                    {
                        txtStatus_HostStatus.Text = "Disconnect";
                        imgAirScreen.SetImageResource(Resource.Drawable.AirScreen_Icon);
                    }

                    // The same colour rule as SetStatusControl.
                    switch (mintSignal_NowStatus)
                    {
                        case 150:
                        case 151:
                        case 152:
                            /* 色を反転 */
                            txtStatus_FrameRate.SetTextColor(Android.Graphics.Color.Argb(255, 10, 10, 10));
                            break;
                        default:
                            /* 未接続 */
                            txtStatus_FrameRate.SetTextColor(Android.Graphics.Color.Argb(255, 240, 240, 240));
                            break;
                    }
                }
                );
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(
                        "AirScreen",
                        "timStatus_Tick Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace
                    );
            }
            finally
            {
                // Re-enabled unless the program is finishing.
                if(mbolProgramFinish == false)
                {
                    timStatusCheck.Enabled = true;
                }
            }
        }

        /// <summary>
        /// 待ち処理
        /// </summary>
        /// <param name="st"></param>
        private void sWaitTime(long st)
        {
            try
            {
                // Polls TickCount with 10 ms sleeps until st milliseconds have passed, so it can
                // overshoot by up to about 10 ms; exceptions are swallowed.
                long Tick = System.Environment.TickCount;
                while (System.Environment.TickCount - Tick < st)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region データ定義

        /// <summary>
        /// A plain holder for an image buffer, two sizes and two flags, with no behaviour of its
        /// own.
        /// </summary>
        public class ImageData
        {
            public byte[] bytImageData;
            public int intImageSize;
            public int intImageSize_FromHost;
            public bool bolDataSet_First;
            public bool bolDataSet_Last;
        }

        #endregion
    }
}
