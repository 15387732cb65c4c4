/*
 * Carries the connection settings in two forms: host address and port, multicast address, local
 * port and a network index. clsSettingData is a Java-backed object that Android can flatten into a
 * Parcel and rebuild, so it can travel in an Intent or Bundle. clsSettingData_File holds the same
 * five properties as a plain class with no parcel code. The parcel writer and the creator must
 * handle the fields in the same order.
 */
using System;

using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.IO;

namespace AirScreen
{
    public class clsSettingData : Java.Lang.Object, IParcelable
    {
        public clsSettingData(string _HostAddress, int _HostPortNo, string _MulticastAddress, int _LocalPortNo, int _UseNetworkIndex)
        {
            HostAddress = _HostAddress;
            HostPortNo = _HostPortNo;
            MulticastAddress = _MulticastAddress;
            LocalPortNo = _LocalPortNo;
            UseNetworkIndex = _UseNetworkIndex;
        }


        //////////////////////////////////////
        /// 値を取得するプロパティ
        //////////////////////////////////////
        public string HostAddress
        {
            get;
            set;
        }

        public int HostPortNo
        {
            get;
            set;
        }

        public string MulticastAddress
        {
            get;
            set;
        }

        public int LocalPortNo
        {
            get;
            set;
        }

        public int UseNetworkIndex
        {
            get;
            set;
        }

        //////////////////////////////////////
        /// Parcelable 実装
        //////////////////////////////////////
        public int DescribeContents()
        {
            // Zero says the parcel holds no file descriptors.
            return 0;
        }

        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            // Numbers are written as strings and parsed back with int.Parse in CreateFromParcel,
            // so the read order must stay host address, host port, multicast address, local port,
            // network index; reordering either side shifts the fields or throws FormatException.
            dest.WriteString(HostAddress);
            dest.WriteString(HostPortNo.ToString());
            dest.WriteString(MulticastAddress);
            dest.WriteString(LocalPortNo.ToString());
            dest.WriteString(UseNetworkIndex.ToString());
        }

        /// <summary>
        /// ExportField publishes this method's result as the static CREATOR field that Android
        /// looks up to rebuild the object from a parcel.
        /// </summary>
        [Java.Interop.ExportField("CREATOR")]
        public static IParcelableCreator GetCreator()
        {
            return new MyParcelableCreator();
        }

        class MyParcelableCreator : Java.Lang.Object, IParcelableCreator
        {
            Java.Lang.Object IParcelableCreator.CreateFromParcel(Parcel source)
            {
                string _HostAddress = source.ReadString();
                int _HostPortNo = int.Parse(source.ReadString());
                string _MulticastAddress = source.ReadString();
                int _LocalPortNo = int.Parse(source.ReadString());
                int _UseNetworkIndex = int.Parse(source.ReadString());

                return new clsSettingData(_HostAddress, _HostPortNo, _MulticastAddress, _LocalPortNo, _UseNetworkIndex);
            }

            Java.Lang.Object[] IParcelableCreator.NewArray(int size)
            {
                // Returns an array of the requested length with every slot null.
                return new Java.Lang.Object[size];
            }
        }
    }


    /// <summary>
    /// Has the same five properties as clsSettingData but no Java base type or Parcelable code, so
    /// it is an ordinary CLR object.
    /// </summary>
    public class clsSettingData_File
    {
        public clsSettingData_File(string _HostAddress, int _HostPortNo, string _MulticastAddress, int _LocalPortNo, int _UseNetworkIndex)
        {
            HostAddress = _HostAddress;
            HostPortNo = _HostPortNo;
            MulticastAddress = _MulticastAddress;
            LocalPortNo = _LocalPortNo;
            UseNetworkIndex = _UseNetworkIndex;
        }


        //////////////////////////////////////
        /// 値を取得するプロパティ
        //////////////////////////////////////
        public string HostAddress
        {
            get;
            set;
        }

        public int HostPortNo
        {
            get;
            set;
        }

        public string MulticastAddress
        {
            get;
            set;
        }

        public int LocalPortNo
        {
            get;
            set;
        }

        public int UseNetworkIndex
        {
            get;
            set;
        }
    }
}
