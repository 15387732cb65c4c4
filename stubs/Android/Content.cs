// Stand-in for Mono.Android's Android.Content: Context, Intent with its extras passed through a
// Parcel, the package manager that reads the app's manifest, and the configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string WifiService = "wifi";

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public string PackageName => Device.ManifestValue("package");

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AudioService:
                    return Device.Audio;
                case WifiService:
                    return Device.Wifi;
                default:
                    // Only the audio and Wi-Fi names give an object in this stub, and any other
                    // service name gives null, where Android returns that service's manager for
                    // the names it knows.
                    return null;
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        internal Type mtypComponent;
        private readonly Dictionary<string, (Type, Parcel)> mdicExtra = new Dictionary<string, (Type, Parcel)>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            mtypComponent = type;
        }

        /// <summary>The object is written to a Parcel, so the receiver gets a new one, as on Android.</summary>
        public Intent PutExtra(string name, IParcelable value)
        {
            Parcel parcel = new Parcel();
            value.WriteToParcel(parcel, ParcelableWriteFlags.None);
            mdicExtra[name] = (value.GetType(), parcel);
            return this;
        }

        /// <summary>Rebuilds the object through the static member of its type marked [ExportField("CREATOR")].</summary>
        public Java.Lang.Object GetParcelableExtra(string name)
        {
            if (mdicExtra.TryGetValue(name, out (Type, Parcel) extra) == false)
            {
                return null;
            }
            MemberInfo creator = extra.Item1.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .First(m => m.GetCustomAttribute<Java.Interop.ExportFieldAttribute>()?.Name == "CREATOR");
            IParcelableCreator parcelableCreator = (IParcelableCreator)(creator is MethodInfo method ? method.Invoke(null, null) : ((FieldInfo)creator).GetValue(null));
            extra.Item2.SetDataPosition(0);
            return parcelableCreator.CreateFromParcel(extra.Item2);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        FullSensor = 10
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    /// <summary>Reads versionName and versionCode from the app's Properties/AndroidManifest.xml.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Both arguments are ignored in this stub, so every package name gives the app's own
        /// manifest values, unlike Android, which throws NameNotFoundException for a package that
        /// is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo
            {
                VersionName = Device.ManifestValue("versionName"),
                VersionCode = int.Parse(Device.ManifestValue("versionCode"))
            };
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; }
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The device's configuration: Portrait at start, flipped by Device.Rotate.</summary>
        public Configuration Configuration => Device.Configuration;
    }
}
