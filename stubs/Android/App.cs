// Stand-in for Mono.Android's Android.App: Activity, its attribute, the action bar and the
// alert dialog, run by the system in Device.cs.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        #region クラス変数

        internal View mviewContent;
        internal Activity mactCaller;
        internal int mintRequestCode = -1;
        internal Result mResultCode = Result.Canceled;
        internal Intent mintentResult;
        internal Orientation mOrientation_Seen;

        #endregion

        public Intent Intent { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public Window Window { get; } = new Window();
        public ActionBar ActionBar { get; } = new ActionBar();

        #region ライフサイクル

        /// <summary>
        /// The body is empty in this stub, so an override that skips base.OnCreate runs on, unlike
        /// Android, which throws SuperNotCalledException.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        #endregion

        public void SetContentView(int layoutResID) => mviewContent = Device.Inflate(this, layoutResID);

        public T FindViewById<T>(int id) where T : View => Device.FindViewById(mviewContent, id) as T;

        public void RunOnUiThread(Action action) => Device.RunOnUi(action);

        public void StartActivity(Intent intent) => Device.Launch(intent, this, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Launch(intent, this, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            mResultCode = resultCode;
            mintentResult = data;
        }

        public virtual void Finish() => Device.Finish(this);
    }

    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub, unlike Android, where the action bar is hidden.
        /// </summary>
        public void Hide()
        {
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    /// <summary>Shown as a line on standard output; Device.PressOk presses its positive button.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal string mstrTitle;
        internal string mstrMessage;
        internal string mstrPositive;
        internal EventHandler<DialogClickEventArgs> mPositive;

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog mdlgDialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                mdlgDialog.mstrTitle = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                mdlgDialog.mstrMessage = message;
                return this;
            }

            /// <summary>
            /// The icon id is dropped in this stub, unlike Android, which sets it as the dialog's
            /// icon.
            /// </summary>
            public Builder SetIcon(int iconId) => this;

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                mdlgDialog.mstrPositive = text;
                mdlgDialog.mPositive = handler;
                return this;
            }

            public AlertDialog Show()
            {
                Device.ShowDialog(mdlgDialog);
                return mdlgDialog;
            }
        }
    }
}
