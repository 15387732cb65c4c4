// Stand-in for the Android system on the device: the activity stack, the one UI thread, the
// layout inflater, the shown toasts, dialog and sounds, and the one way in that the start
// (stubs/Device) and the tests share: click, text, swipe, rotate, back, the dialog's button and
// the screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Device
    {
        #region クラス変数

        private static readonly XNamespace mxnsAndroid = "http://schemas.android.com/apk/res/android";
        private static readonly BlockingCollection<Action> mQueue_UiAction = new BlockingCollection<Action>();
        private static readonly Thread threadUi;
        private static readonly List<Activity> mlstActivity = new List<Activity>();
        private static readonly List<string> mlstEvent = new List<string>();
        private static AlertDialog mdlgShown;

        internal static readonly Configuration Configuration = new Configuration { Orientation = Orientation.Portrait };
        internal static readonly AudioManager Audio = new AudioManager();
        internal static readonly Android.Net.Wifi.WifiManager Wifi = new Android.Net.Wifi.WifiManager();

        /// <summary>The ringer mode that AudioManager reports: Normal unless a test sets it.</summary>
        public static RingerMode RingerMode = RingerMode.Normal;

        /// <summary>How many Wi-Fi multicast locks are held on the device.</summary>
        public static int MulticastLocksHeld;

        #endregion

        static Device()
        {
            threadUi = new Thread(() =>
            {
                foreach (Action action in mQueue_UiAction.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // An uncaught error on the UI thread would end the app on Android; here it is printed.
                        Console.Error.WriteLine("E/AndroidRuntime: " + ex);
                    }
                }
            });
            threadUi.IsBackground = true;
            threadUi.Start();
        }

        #region 利用者操作

        /// <summary>True while an activity of the app is open.</summary>
        public static bool IsRunning => Invoke(() => mlstActivity.Count != 0);

        /// <summary>Starts the activity of the app whose [Activity] says MainLauncher = true.</summary>
        public static void Start(Assembly _App)
        {
            Type typLauncher = _App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            Invoke(() =>
            {
                lock (mlstEvent)
                {
                    mlstEvent.Clear();
                }
                mdlgShown = null;
                Configuration.Orientation = Orientation.Portrait;
                Launch(new Intent(null, typLauncher), null, -1);
            });
        }

        /// <summary>Closes the app as back on each screen would, from the top down.</summary>
        public static void Close()
        {
            while (IsRunning)
            {
                Back();
            }
        }

        public static void Click(string _IdName) => Invoke(() => FindView<View>(_IdName).PerformClick());

        public static void SetText(string _IdName, string _Text) => Invoke(() => FindView<EditText>(_IdName).Text = _Text);

        /// <summary>A finger down at (X1, Y1) and up at (X2, Y2) on the view.</summary>
        public static void Swipe(string _IdName, float _X1, float _Y1, float _X2, float _Y2)
        {
            Invoke(() =>
            {
                View view = FindView<View>(_IdName);
                view.DispatchTouch(new MotionEvent(MotionEventActions.Down, _X1, _Y1));
                view.DispatchTouch(new MotionEvent(MotionEventActions.Up, _X2, _Y2));
            });
        }

        /// <summary>Turns the device: the orientation flips and the top activity hears of it.</summary>
        public static void Rotate()
        {
            Invoke(() =>
            {
                Configuration.Orientation = Configuration.Orientation == Orientation.Portrait ? Orientation.Landscape : Orientation.Portrait;
                ApplyConfiguration();
            });
        }

        public static void Back() => Invoke(() => Top.Finish());

        /// <summary>Presses the positive button of the shown dialog.</summary>
        public static void PressOk()
        {
            Invoke(() =>
            {
                AlertDialog dialog = mdlgShown ?? throw new InvalidOperationException("no dialog is shown");
                mdlgShown = null;
                dialog.mPositive?.Invoke(dialog, new DialogClickEventArgs());
            });
        }

        /// <summary>The top screen as text: each view with an id, then the toasts and sounds so far.</summary>
        public static string Screen()
        {
            return Invoke(() =>
            {
                StringBuilder sb = new StringBuilder();
                Activity activity = Top;
                sb.AppendLine("== " + activity.GetType().Name + " ==");
                Describe(activity, activity.mviewContent, sb);
                if (mdlgShown != null)
                {
                    sb.AppendLine("dialog: " + mdlgShown.mstrTitle + " / " + mdlgShown.mstrMessage + " [" + mdlgShown.mstrPositive + "]");
                }
                lock (mlstEvent)
                {
                    mlstEvent.ForEach(e => sb.AppendLine(e));
                }
                return sb.ToString();
            });
        }

        #endregion

        #region システム

        private static Activity Top => mlstActivity.Count != 0 ? mlstActivity[mlstActivity.Count - 1] : throw new InvalidOperationException("the app is not running");

        /// <summary>Runs at once on the UI thread, else posts to it.</summary>
        internal static void RunOnUi(Action _Action)
        {
            if (Thread.CurrentThread == threadUi)
            {
                _Action();
            }
            else
            {
                mQueue_UiAction.Add(_Action);
            }
        }

        private static void Invoke(Action _Action) => Invoke(() => { _Action(); return true; });

        private static T Invoke<T>(Func<T> _Func)
        {
            T result = default;
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                RunOnUi(() =>
                {
                    try
                    {
                        result = _Func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        internal static void Launch(Intent _Intent, Activity _Caller, int _RequestCode)
        {
            RunOnUi(() =>
            {
                Activity activity = (Activity)Activator.CreateInstance(_Intent.mtypComponent);
                activity.Intent = _Intent;
                activity.mactCaller = _Caller;
                activity.mintRequestCode = _RequestCode;
                activity.mOrientation_Seen = Configuration.Orientation;
                mlstActivity.Add(activity);
                activity.OnCreate(null);
            });
        }

        /// <summary>Pops the activity and destroys it; a caller that asked for a result gets it.</summary>
        internal static void Finish(Activity _Activity)
        {
            RunOnUi(() =>
            {
                if (mlstActivity.Remove(_Activity) == false)
                {
                    return;
                }
                _Activity.OnDestroy();
                if (_Activity.mintRequestCode >= 0)
                {
                    _Activity.mactCaller.OnActivityResult(_Activity.mintRequestCode, _Activity.mResultCode, _Activity.mintentResult);
                }
                if (mlstActivity.Count != 0)
                {
                    ApplyConfiguration();
                }
            });
        }

        /// <summary>
        /// The top activity hears of a turn it has not seen yet: at once, or, when the turn was made
        /// while it was hidden, once it is on top again.
        /// </summary>
        private static void ApplyConfiguration()
        {
            if (Top.mOrientation_Seen != Configuration.Orientation)
            {
                Top.mOrientation_Seen = Configuration.Orientation;
                Top.OnConfigurationChanged(Configuration);
            }
        }

        internal static void Record(string _Event)
        {
            Console.WriteLine(_Event);
            lock (mlstEvent)
            {
                mlstEvent.Add(_Event);
            }
        }

        internal static void ShowDialog(AlertDialog _Dialog)
        {
            mdlgShown = _Dialog;
            Console.WriteLine("dialog: " + _Dialog.mstrTitle + " / " + _Dialog.mstrMessage);
        }

        #endregion

        #region リソース

        /// <summary>The app's resource name for an id, from its Resource class (Layout, Id, Drawable, Raw).</summary>
        internal static string ResourceName(object _App, string _Group, int _Value)
        {
            return ResourceGroup(_App, _Group).GetFields().First(f => (int)f.GetValue(null) == _Value).Name;
        }

        /// <summary>The app's resource id for a name, from its Resource class.</summary>
        private static int ResourceValue(object _App, string _Group, string _Name)
        {
            return (int)ResourceGroup(_App, _Group).GetField(_Name).GetValue(null);
        }

        private static Type ResourceGroup(object _App, string _Group)
        {
            return _App.GetType().Assembly.GetTypes().First(t => t.FullName.EndsWith(".Resource+" + _Group));
        }

        /// <summary>A file that the app ships beside it, as Resources/raw/buzzer.wav.</summary>
        internal static string AppFile(string _Folder, string _Pattern)
        {
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, _Folder), _Pattern).First();
        }

        internal static string ManifestValue(string _Attribute)
        {
            XElement manifest = XDocument.Load(AppFile("Properties", "AndroidManifest.xml")).Root;
            return (string)manifest.Attribute(_Attribute) ?? (string)manifest.Attribute(mxnsAndroid + _Attribute);
        }

        /// <summary>Builds Resources/layout/NAME.axml: a view of Android.Widget for each tag, with its id and text.</summary>
        internal static View Inflate(Activity _Activity, int _LayoutId)
        {
            string strName = ResourceName(_Activity, "Layout", _LayoutId);
            return Inflate(_Activity, XDocument.Load(AppFile(Path.Combine("Resources", "layout"), strName + ".axml")).Root);
        }

        private static View Inflate(Activity _Activity, XElement _Element)
        {
            View view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + _Element.Name.LocalName, true));
            string strId = (string)_Element.Attribute(mxnsAndroid + "id");
            if (strId != null)
            {
                view.Id = ResourceValue(_Activity, "Id", strId.Substring("@+id/".Length));
            }
            if (view is TextView txt)
            {
                txt.Text = (string)_Element.Attribute(mxnsAndroid + "text") ?? "";
            }
            view.mlstChild.AddRange(_Element.Elements().Select(e => Inflate(_Activity, e)));
            return view;
        }

        internal static View FindViewById(View _View, int _Id)
        {
            if (_View == null || _View.Id == _Id)
            {
                return _View;
            }
            return _View.mlstChild.Select(v => FindViewById(v, _Id)).FirstOrDefault(v => v != null);
        }

        private static T FindView<T>(string _IdName) where T : View
        {
            return Top.FindViewById<T>(ResourceValue(Top, "Id", _IdName)) ?? throw new ArgumentException("no " + typeof(T).Name + " " + _IdName + " on the screen");
        }

        private static void Describe(Activity _Activity, View _View, StringBuilder _sb)
        {
            if (_View == null)
            {
                return;
            }
            if (_View.Id != 0)
            {
                _sb.AppendLine(_View.GetType().Name + " " + ResourceName(_Activity, "Id", _View.Id) + _View.Describe(_Activity));
            }
            _View.mlstChild.ForEach(v => Describe(_Activity, v, _sb));
        }

        #endregion
    }
}
