// Stand-in for Mono.Android's Android.OS, Android.Runtime, Android.Util, Java.Lang and
// Java.Interop: Bundle, Build, Parcel and the Parcelable types, the log, and the Java base object;
// and an empty type in each namespace that the app imports and uses nothing from.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>Fixed values that name the stand-in.</summary>
    public static class Build
    {
        public static readonly string Manufacturer = "Stub";
        public static readonly string Model = "AndroidDevice";
    }

    public enum ParcelableWriteFlags
    {
        None = 0
    }

    public interface IParcelable
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);

        Java.Lang.Object[] NewArray(int size);
    }

    /// <summary>Values read back in the order they were written.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        private readonly List<string> mlstValue = new List<string>();
        private int mintPosition;

        public void SetDataPosition(int pos) => mintPosition = pos;

        public void WriteString(string val) => mlstValue.Add(val);

        public string ReadString() => mlstValue[mintPosition++];
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    /// <summary>Prints logcat-style lines (I/tag: message) to standard error.</summary>
    public static class Log
    {
        public static int Info(string tag, string msg) => Print("I", tag, msg);

        public static int Warn(string tag, string msg) => Print("W", tag, msg);

        public static int Error(string tag, string msg) => Print("E", tag, msg);

        private static int Print(string _Level, string _Tag, string _Message)
        {
            Console.Error.WriteLine(_Level + "/" + _Tag + ": " + _Message);
            return 0;
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) => Name = name;

        public string Name { get; }
    }
}

namespace Java.IO
{
    internal class Unused
    {
    }
}

namespace Android.Graphics.Drawables
{
    internal class Unused
    {
    }
}

namespace Android.Hardware.Camera2.Params
{
    internal class Unused
    {
    }
}

namespace Android.Locations
{
    internal class Unused
    {
    }
}

namespace Android.Webkit
{
    internal class Unused
    {
    }
}
