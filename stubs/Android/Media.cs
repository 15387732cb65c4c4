// Stand-in for Mono.Android's Android.Graphics, Android.Media and Android.Net.Wifi: bitmaps
// decoded with StbImageSharp, colours, the sound pool that plays the app's raw files, the audio
// manager's ringer mode and the Wi-Fi multicast lock.
using System;
using System.IO;
using Android.App;
using Android.Content;
using StbImageSharp;

namespace Android.Graphics
{
    /// <summary>A decoded image: its size is all the app and the screen text read of it.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int _Width, int _Height)
        {
            Width = _Width;
            Height = _Height;
        }

        public enum Config
        {
            Rgb565
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);
    }

    public static class BitmapFactory
    {
        /// <summary>Null for data that is no image, as on Android.</summary>
        public static Bitmap DecodeStream(System.IO.Stream @is)
        {
            try
            {
                ImageResult image = ImageResult.FromStream(@is, ColorComponents.RedGreenBlueAlpha);
                return new Bitmap(image.Width, image.Height);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public struct Color
    {
        private readonly uint muintArgb;

        private Color(uint _Argb) => muintArgb = _Argb;

        public static Color Black => new Color(0xFF000000);
        public static Color Red => new Color(0xFFFF0000);
        public static Color Green => new Color(0xFF00FF00);
        public static Color Yellow => new Color(0xFFFFFF00);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((uint)(alpha << 24 | red << 16 | green << 8 | blue));

        public override string ToString() => "#" + muintArgb.ToString("X8");
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public enum RingerMode
    {
        Silent = 0,
        Normal = 2
    }

    public class AudioManager : Java.Lang.Object
    {
        public RingerMode RingerMode => Device.RingerMode;
    }

    /// <summary>Loads the app's raw files; a sound played is printed and kept for the screen text.</summary>
    public class SoundPool : Java.Lang.Object
    {
        private readonly System.Collections.Generic.List<string> mlstSound = new System.Collections.Generic.List<string>();

        public SoundPool(int maxStreams, Stream streamType, int srcQuality)
        {
        }

        public int Load(Context context, int resId, int priority)
        {
            string strName = Device.ResourceName(context, "Raw", resId);
            Device.AppFile(Path.Combine("Resources", "raw"), strName + ".*");
            mlstSound.Add(strName);
            return mlstSound.Count;
        }

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            Device.Record("sound: " + mlstSound[soundID - 1]);
            return 1;
        }

        public void Release() => mlstSound.Clear();
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public MulticastLock CreateMulticastLock(string tag) => new MulticastLock();

        /// <summary>Only records that it is held, and counts the device's held locks in Device.MulticastLocksHeld.</summary>
        public class MulticastLock : Java.Lang.Object
        {
            private int mintCount;

            public bool IsHeld => mintCount > 0;

            public void SetReferenceCounted(bool refCounted)
            {
            }

            public void Acquire()
            {
                if (mintCount++ == 0)
                {
                    System.Threading.Interlocked.Increment(ref Device.MulticastLocksHeld);
                }
            }

            /// <summary>As on Android, a release of a lock that is not held throws.</summary>
            public void Release()
            {
                if (mintCount == 0)
                {
                    throw new InvalidOperationException("MulticastLock under-locked");
                }
                if (--mintCount == 0)
                {
                    System.Threading.Interlocked.Decrement(ref Device.MulticastLocksHeld);
                }
            }
        }
    }
}
