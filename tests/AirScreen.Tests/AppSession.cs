using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirScreen.Tests
{
    /// <summary>
    /// The app started through the Android stand-in as the device starts it, with pref.json written
    /// first; the test plays the host with its own UdpClient on 127.0.0.1.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public readonly UdpClient Host = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public readonly int LocalPort;
        private byte mbytFrameNo;

        public AppSession(int _LocalPort = 0)
        {
            LocalPort = _LocalPort != 0 ? _LocalPort : FreePort();
            Host.Client.ReceiveTimeout = 5000;
            WritePref("{\"HostAddress\":\"127.0.0.1\",\"HostPortNo\":" + HostPort + ",\"MulticastAddress\":\"239.0.0.1\",\"LocalPortNo\":" + LocalPort + ",\"UseNetworkIndex\":0}");
            Device.Start(typeof(MainActivity).Assembly);
        }

        public int HostPort => ((IPEndPoint)Host.Client.LocalEndPoint).Port;

        public static int FreePort()
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            }
        }

        public static void WritePref(string _Json)
        {
            using (IsolatedStorageFileStream stream = IsolatedStorageFile.GetUserStoreForApplication().CreateFile("pref.json"))
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.Write(_Json);
            }
        }

        public static string ReadPref()
        {
            using (IsolatedStorageFileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("pref.json", FileMode.Open))
            using (StreamReader sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>Polls the screen text until the pattern matches it; fails after 10 s.</summary>
        public static string WaitFor(string _Pattern)
        {
            Stopwatch sw = Stopwatch.StartNew();
            string strScreen;
            while (Regex.IsMatch(strScreen = Device.Screen(), _Pattern) == false)
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "no /" + _Pattern + "/ in:\n" + strScreen);
                Thread.Sleep(50);
            }
            return strScreen;
        }

        public static int Count(string _Screen, string _Line) => _Screen.Split('\n').Count(l => l.Trim() == _Line);

        /// <summary>The next datagram from the app that the filter takes; registrations and the rest are skipped.</summary>
        public byte[] Receive(Func<byte[], bool> _Filter)
        {
            IPEndPoint ipFrom = null;
            byte[] bytData;
            while (_Filter(bytData = Host.Receive(ref ipFrom)) == false)
            {
            }
            return bytData;
        }

        public void SendToApp(params byte[] _Data) => Host.Send(_Data, _Data.Length, new IPEndPoint(IPAddress.Loopback, LocalPort));

        /// <summary>
        /// One frame as the host packs it: 0x01, size code, frame number, packet count, 100 + index,
        /// the declared size low byte first, up to 1350 image bytes and a closing 0x04.
        /// </summary>
        public void SendFrame(byte[] _Image, byte _SizeCode, int _DeclaredSize)
        {
            mbytFrameNo++;
            byte[][] bytChunk = _Image.Chunk(1350).ToArray();
            for (int i = 0; i < bytChunk.Length; i++)
            {
                byte[] bytHeader = { 0x01, _SizeCode, mbytFrameNo, (byte)bytChunk.Length, (byte)(100 + i),
                                     (byte)_DeclaredSize, (byte)(_DeclaredSize >> 8), (byte)(_DeclaredSize >> 16) };
                SendToApp(bytHeader.Concat(bytChunk[i]).Append((byte)0x04).ToArray());
            }
        }

        public void Dispose()
        {
            Device.Close();
            Host.Dispose();
        }
    }
}
