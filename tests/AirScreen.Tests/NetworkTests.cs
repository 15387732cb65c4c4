/*
 * Plays the host against the app that AppSession starts: each test sends datagrams to the app's
 * local port with SendToApp or SendFrame, reads the app's own datagrams with Receive, and checks
 * the screen text from Device.Screen through WaitFor regexes, where "(.|\n)*" lets one match span
 * several screen lines. Each test opens its own AppSession in a using block, so the device and the
 * host socket are closed before the next test starts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Media;
using Xunit;

namespace AirScreen.Tests
{
    /// <summary>The start and the jobs that talk to the host.</summary>
    public class NetworkTests
    {
        /// <summary>
        /// Read once from the Data folder beside the test assembly and shared by the image tests.
        /// </summary>
        private static readonly byte[] NoisePng = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "noise.png"));

        [Fact]
        public void Start_ShowsTheIconAndTheHostFromPrefJsonAndConnects()
        {
            using (AppSession app = new AppSession())
            {
                // WaitFor returns the screen text that matched, so the asserts below check the
                // same snapshot in which the status reads Connect.
                string strScreen = AppSession.WaitFor("txtStatus_HostStatus text=\"Connect\"");

                Assert.Contains("ImageView imgAirScreen image=AirScreen_Icon", strScreen);
                Assert.Contains("txtStatus_HostAddress text=\"127.0.0.1\"", strScreen);
                Assert.Contains("txtStatus_HostPort text=\"" + app.HostPort + "\"", strScreen);
            }
        }

        [Fact]
        public void Image_MultiPacketFrameIsShownAtItsOwnSizeWithSizeAndRate()
        {
            using (AppSession app = new AppSession())
            {
                AppSession.WaitFor("Connect");
                // A frame of this image spans at least three 1350-byte packets, so the app has to
                // join packets to show it.
                Assert.True(NoisePng.Length > 2 * 1350);

                // Eight frames 200 ms apart cover more than a second, so the rate has a full
                // second behind it; the "[1-9]" pattern then requires a rate that does not start
                // with zero.
                for (int i = 0; i < 8; i++)
                {
                    app.SendFrame(NoisePng, 65, NoisePng.Length);
                    Thread.Sleep(200);
                }

                string strScreen = AppSession.WaitFor("txtStatus_Rate text=\"[1-9]");
                // The bitmap and the size text the app is expected to show for this image sent
                // with size code 65.
                Assert.Contains("imgAirScreen image=bitmap 40x30", strScreen);
                Assert.Contains("txtStatus_ImageSize text=\"650 x 650\"", strScreen);
            }
        }

        [Fact]
        public void Image_FrameDeclaringMoreThanItsPacketsCarryIsDropped()
        {
            using (AppSession app = new AppSession())
            {
                AppSession.WaitFor("Connect");

                // (3 + 1) * 1350 + 1 = 5401 is one byte past four full packets; the header
                // declares that size while only the image's own bytes follow.
                app.SendFrame(NoisePng, 35, (3 + 1) * 1350 + 1);
                // A missing picture cannot be polled for, so the test waits a fixed 500 ms and
                // then expects the icon to still be shown.
                Thread.Sleep(500);
                Assert.Contains("imgAirScreen image=AirScreen_Icon", Device.Screen());

                // SendFrame raises the frame number on each call, so this is a new frame, and it
                // must still be shown after the dropped one.
                app.SendFrame(NoisePng, 35, NoisePng.Length);
                AppSession.WaitFor("imgAirScreen image=bitmap 40x30");
            }
        }

        [Fact]
        public void Signal_HostStatusColoursTheStripAndChimesOnlyOnChange()
        {
            using (AppSession app = new AppSession())
            {
                try
                {
                    // Black strip and Connect in one match, so the signal changes start from the
                    // app's first status.
                    AppSession.WaitFor("linearLayout_Flipper background=#FF000000(.|\n)*Connect");

                    app.SendToApp(0x02, 150, 0x04);
                    string strScreen = AppSession.WaitFor("linearLayout_Flipper background=#FF00FF00");
                    // Count counts screen lines equal to "sound: buzzer", so the count accumulates
                    // over the session: 0 after the change to 150, 1 after the change to 152.
                    Assert.Equal(0, AppSession.Count(strScreen, "sound: buzzer"));

                    app.SendToApp(0x02, 152, 0x04);
                    strScreen = AppSession.WaitFor("linearLayout_Flipper background=#FFFF0000");
                    Assert.Equal(1, AppSession.Count(strScreen, "sound: buzzer"));

                    // With the ringer silent, the change to 151 must not add a chime, so the count
                    // stays at 1; finally restores Normal because RingerMode is device state
                    // shared with the tests that run after this one.
                    Device.RingerMode = RingerMode.Silent;
                    app.SendToApp(0x02, 151, 0x04);
                    strScreen = AppSession.WaitFor("linearLayout_Flipper background=#FFFFFF00");
                    Assert.Equal(1, AppSession.Count(strScreen, "sound: buzzer"));
                }
                finally
                {
                    Device.RingerMode = RingerMode.Normal;
                }
            }
        }

        [Fact]
        public void SignalButton_SendsItsCodeAndTheEchoIsSilent()
        {
            using (AppSession app = new AppSession())
            {
                AppSession.WaitFor("Connect");
                app.SendToApp(0x02, 150, 0x04);
                AppSession.WaitFor("background=#FF00FF00");

                Device.Click("btnSignal_Yellow");
                // The filter skips registration datagrams, which start with 0x06, and takes the
                // first signal datagram.
                byte[] bytMessage = app.Receive(d => d[0] == 0x02);
                Assert.Equal(new byte[] { 0x02, 151, 0x04 }, bytMessage);

                Thread.Sleep(300);
                // Sends the app's own message back, as a host echo would; the strip turns yellow
                // and the extra 300 ms lets any chime appear before the count must still be 0.
                app.SendToApp(bytMessage);
                AppSession.WaitFor("background=#FFFFFF00");
                Thread.Sleep(300);
                Assert.Equal(0, AppSession.Count(Device.Screen(), "sound: buzzer"));
            }
        }

        [Fact]
        public void Registration_ReportsTheDeviceAndItsPortEverySecond()
        {
            using (AppSession app = new AppSession())
            {
                // Manufacturer and model, a comma, a field of digits and dots, a comma and the
                // app's local port, framed by 0x06 and 0x04.
                string strPattern = "^\x06" + Android.OS.Build.Manufacturer + " " + Android.OS.Build.Model + @",[0-9.]+," + app.LocalPort + "\x04$";

                byte[] bytFirst = app.Receive(d => d[0] == 0x06);
                // Started after the first registration, so it times the gap to the next one; 900
                // to 3000 ms leaves slack around one second.
                Stopwatch sw = Stopwatch.StartNew();
                byte[] bytSecond = app.Receive(d => d[0] == 0x06);

                Assert.Matches(strPattern, Encoding.UTF8.GetString(bytFirst));
                Assert.Equal(bytFirst, bytSecond);
                Assert.InRange(sw.ElapsedMilliseconds, 900, 3000);
            }
        }

        [Fact]
        public void Connection_EmptyDatagramLeavesTheReceiveThreadRunning()
        {
            using (AppSession app = new AppSession())
            {
                AppSession.WaitFor("txtStatus_HostStatus text=\"Connect\"");

                // No arguments sends a zero-length datagram; the red strip from the next datagram
                // then shows that receiving goes on after it.
                app.SendToApp();
                app.SendToApp(0x02, 152, 0x04);
                string strScreen = AppSession.WaitFor("linearLayout_Flipper background=#FFFF0000");
                Assert.DoesNotContain("toast: Host Disconnect", strScreen);
            }
        }

        [Fact]
        public void Connection_HeldLocalPortFailsAndIsRetriedUntilFree()
        {
            int intPort = AppSession.FreePort();
            // Holding the port before the app starts makes the app's bind fail.
            UdpClient holder = new UdpClient(new IPEndPoint(IPAddress.Any, intPort));
            using (AppSession app = new AppSession(intPort))
            {
                AppSession.WaitFor("txtStatus_HostStatus text=\"(Error|Disconnect)\"");
                // After 1.5 s the status must still read Error or Disconnect, so the failure is
                // not followed by a connection while the port is held.
                Thread.Sleep(1500);
                Assert.Matches("txtStatus_HostStatus text=\"(Error|Disconnect)\"", Device.Screen());

                // Freeing the port must let a later retry connect and start the registrations.
                holder.Dispose();
                AppSession.WaitFor("txtStatus_HostStatus text=\"Connect\"");
                Assert.Equal(0x06, app.Receive(d => d[0] == 0x06)[0]);
            }
        }
    }
}
