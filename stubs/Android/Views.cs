// Stand-in for Mono.Android's Android.Views and Android.Widget: the views that the app's
// layouts hold, touch and click, the window, the flipper's animations and the toast.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        internal readonly List<View> mlstChild = new List<View>();
        private Color? mclrBackground;

        public int Id { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// Moves no focus in this stub and just reports Focusable, unlike Android, where a view
        /// that takes focus becomes the focused one.
        /// </summary>
        public bool RequestFocus() => Focusable;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal void DispatchTouch(MotionEvent _Event) => Touch?.Invoke(this, new TouchEventArgs(true, _Event));

        public void SetBackgroundColor(Color color) => mclrBackground = color;

        /// <summary>What the screen text shows of the view beside its type and id.</summary>
        internal virtual string Describe(Activity _Activity) => mclrBackground == null ? "" : " background=" + mclrBackground;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Mask = 255
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float mfltX;
        private readonly float mfltY;

        internal MotionEvent(MotionEventActions _Action, float _X, float _Y)
        {
            Action = _Action;
            mfltX = _X;
            mfltY = _Y;
        }

        public MotionEventActions Action { get; }

        /// <summary>
        /// The pointer index is ignored, since each event in this stub holds one point, unlike
        /// Android, which returns the coordinate of the given pointer.
        /// </summary>
        public float GetX(int pointerIndex) => mfltX;

        public float GetY(int pointerIndex) => mfltY;
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// The flags are dropped in this stub, so KeepScreenOn has no effect, unlike Android, which
        /// adds them to the window's attributes.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension
    {
        RelativeToParent = 2
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue,
                                  Dimension fromYType, float fromYValue, Dimension toYType, float toYValue)
        {
        }
    }
}

namespace Android.Widget
{
    using Android.Views;
    using Android.Views.Animations;

    public class LinearLayout : View
    {
    }

    /// <summary>Shows one of its pages; ShowNext wraps to the first after the last.</summary>
    public class ViewFlipper : View
    {
        private int mintDisplayed;

        public Animation InAnimation { get; set; }
        public Animation OutAnimation { get; set; }

        public void ShowNext() => mintDisplayed = (mintDisplayed + 1) % mlstChild.Count;

        internal override string Describe(Activity _Activity)
        {
            return base.Describe(_Activity) + " page=" + Device.ResourceName(_Activity, "Id", mlstChild[mintDisplayed].Id);
        }
    }

    public class TextView : View
    {
        private Color? mclrText;

        public string Text { get; set; }

        public void SetTextColor(Color color) => mclrText = color;

        internal override string Describe(Activity _Activity)
        {
            return base.Describe(_Activity) + " text=\"" + Text + "\"" + (mclrText == null ? "" : " color=" + mclrText);
        }
    }

    public class Button : TextView
    {
    }

    public class EditText : TextView
    {
    }

    public class ImageView : View
    {
        private int mintResource;
        private Bitmap mbmpImage;

        public enum ScaleType
        {
            CenterCrop
        }

        public void SetImageResource(int resId)
        {
            mintResource = resId;
            mbmpImage = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            mbmpImage = bm;
            mintResource = 0;
        }

        /// <summary>
        /// Ignored in this stub, unlike Android, which scales the image by the given type.
        /// </summary>
        public void SetScaleType(ScaleType scaleType)
        {
        }

        /// <summary>The image as its resource name, or as a bitmap's width x height.</summary>
        internal override string Describe(Activity _Activity)
        {
            string strImage = mintResource != 0 ? Device.ResourceName(_Activity, "Drawable", mintResource)
                            : mbmpImage != null ? "bitmap " + mbmpImage.Width + "x" + mbmpImage.Height : "none";
            return base.Describe(_Activity) + " image=" + strImage;
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>Printed to standard output and kept for the screen text.</summary>
    public class Toast : Java.Lang.Object
    {
        private string mstrText;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { mstrText = text };

        public void Show() => Device.Record("toast: " + mstrText);
    }
}
