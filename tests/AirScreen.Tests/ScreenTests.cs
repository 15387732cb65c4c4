/*
 * Drives the Setting and About screens, swipes and rotation with Device clicks, SetText, Swipe and
 * Rotate, and tells which screen is in front from the "== Activity ==" heading in the screen text.
 * The setting tests read pref.json back with ReadPref to check what was stored, and the closing
 * test checks what the app releases after Device.Close.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Xunit;

namespace AirScreen.Tests
{
    /// <summary>The Setting and About screens, swipe, rotation and closing.</summary>
    public class ScreenTests
    {
        [Fact]
        public void Setting_SaveStoresShowsAndRebuildsTheSocketOnTheNewPort()
        {
            using (AppSession app = new AppSession())
            using (UdpClient newHost = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // A second host socket that the app should send to once the new host port is
                // saved.
                int intNewHostPort = ((IPEndPoint)newHost.Client.LocalEndPoint).Port;
                int intNewLocalPort = AppSession.FreePort();
                AppSession.WaitFor("Connect");

                Device.Click("btnSetting");
                // The four fields must appear in this order on consecutive lines, filled from the
                // pref.json that AppSession wrote.
                AppSession.WaitFor("== SettingActivity ==(.|\n)*txtHostAddress text=\"127.0.0.1\"\n.*txtHostPortNo text=\"" + app.HostPort
                                   + "\"\n.*txtMulticastAddress text=\"239.0.0.1\"\n.*txtLocalPortNo text=\"" + app.LocalPort + "\"");
                Device.SetText("txtHostPortNo", intNewHostPort.ToString());
                Device.SetText("txtLocalPortNo", intNewLocalPort.ToString());
                Device.Click("btnSave");

                // Saving must return to the main screen showing the new host port, followed by the
                // save toast.
                AppSession.WaitFor("== MainActivity ==(.|\n)*txtStatus_HostPort text=\"" + intNewHostPort + "\"(.|\n)*toast: Setting Data Save");
                string strPref = AppSession.ReadPref();
                Assert.Contains("\"LocalPortNo\":" + intNewLocalPort, strPref);
                Assert.Contains("\"HostPortNo\":" + intNewHostPort, strPref);

                IPEndPoint ipFrom = null;
                newHost.Client.ReceiveTimeout = 5000;
                // With a 5 s timeout, Receive throws if nothing arrives; a datagram from the new
                // local port shows that the socket was rebuilt on that port.
                newHost.Receive(ref ipFrom);
                Assert.Equal(intNewLocalPort, ipFrom.Port);
            }
        }

        [Fact]
        public void Setting_CancelChangesNothingAndAnUnparsablePortKeepsTheScreenOpen()
        {
            using (AppSession app = new AppSession())
            {
                // Read before any change, so the final assert can require pref.json to be
                // unchanged.
                string strPref = AppSession.ReadPref();
                AppSession.WaitFor("Connect");

                Device.Click("btnSetting");
                Device.SetText("txtHostPortNo", "1");
                // Cancel must drop the typed "1" and return to the main screen.
                Device.Click("btnCancel");
                AppSession.WaitFor("== MainActivity ==");

                Device.Click("btnSetting");
                Device.SetText("txtHostPortNo", "2");
                // "port" is not a number, so saving must fail: the screen stays open with both
                // typed texts and the error toast.
                Device.SetText("txtLocalPortNo", "port");
                Device.Click("btnSave");
                AppSession.WaitFor("== SettingActivity ==(.|\n)*txtHostPortNo text=\"2\"(.|\n)*txtLocalPortNo text=\"port\"(.|\n)*toast: Setting Data Error");
                Device.Click("btnCancel");
                string strScreen = AppSession.WaitFor("== MainActivity ==");

                Assert.Contains("txtStatus_HostPort text=\"" + app.HostPort + "\"", strScreen);
                Assert.DoesNotContain("toast: Setting Data Save", strScreen);
                Assert.Equal(strPref, AppSession.ReadPref());
            }
        }

        [Fact]
        public void About_ShowsVersionAndHistoryAfterRotationAndCloses()
        {
            using (AppSession app = new AppSession())
            {
                Device.Click("btnAbout");
                // Rotating straight after the click must still leave the About screen in front.
                Device.Rotate();

                string strScreen = AppSession.WaitFor("== AboutActivity ==");
                Assert.Contains("txtVersion text=\"Version : 1.0.1  Rev ; 2\"", strScreen);
                Assert.Contains("2017/06/17  Ver1.0.1\n", strScreen);
                Assert.Contains("2017/06/16  Ver1.0.0\n", strScreen);

                Device.Click("btnClose");
                AppSession.WaitFor("== MainActivity ==");
            }
        }

        [Fact]
        public void Swipe_FlipsTheStripAlongTheOrientationsAxisOnly()
        {
            using (AppSession app = new AppSession())
            {
                AppSession.WaitFor("Connect");

                // The three swipes move by (+20, +400), (-250, 0) and (-350, +200), leaving the
                // Signal page; a fourth by (-350, +100) then reaches Setting.
                Device.Swipe("linearLayout_Image", 500, 100, 520, 500);
                Device.Swipe("linearLayout_Image", 500, 100, 250, 100);
                Device.Swipe("linearLayout_Image", 500, 100, 150, 300);
                Assert.Contains("page=linearLayout_Signal", Device.Screen());
                Device.Swipe("linearLayout_Image", 500, 100, 150, 200);
                Assert.Contains("page=linearLayout_Setting", Device.Screen());

                Device.Rotate();
                // After rotation the strip shows Signal again, not the Setting page it was on.
                Assert.Contains("page=linearLayout_Signal", Device.Screen());
                // Mainly horizontal after rotation, a move of (+400, +20) leaves the page where it
                // was.
                Device.Swipe("linearLayout_Image", 100, 500, 500, 520);
                Assert.Contains("page=linearLayout_Signal", Device.Screen());
                // Mainly vertical, a move of (+100, +400) takes the page from Signal to Setting.
                Device.Swipe("linearLayout_Image", 100, 100, 200, 500);
                Assert.Contains("page=linearLayout_Setting", Device.Screen());

                // The status fields must still read Connect and the host address after the swipes
                // and the rotation.
                AppSession.WaitFor("txtStatus_HostStatus text=\"Connect\"(.|\n)*txtStatus_HostAddress text=\"127.0.0.1\"");
            }
        }

        [Fact]
        public void Rotation_SettingScreenKeepsTypedTextAndWorks()
        {
            using (AppSession app = new AppSession())
            {
                Device.Click("btnSetting");
                Device.SetText("txtHostAddress", "typed");
                Device.Rotate();

                // The text typed before the rotation must still be in the field afterwards.
                Assert.Contains("txtHostAddress text=\"typed\"", AppSession.WaitFor("== SettingActivity =="));
                Device.Click("btnCancel");
                AppSession.WaitFor("== MainActivity ==");
            }
        }

        [Fact]
        public void Closing_StopsTheRegistrationAndFreesTheLocalPortAndTheMulticastLock()
        {
            // Not in a using block, because Device.Close is called partway through and Dispose
            // only at the end.
            AppSession app = new AppSession();
            // One registration shows that the app is running, which is when it should hold exactly
            // one multicast lock.
            app.Receive(d => d[0] == 0x06);
            Assert.Equal(1, Device.MulticastLocksHeld);

            Device.Close();
            Assert.Equal(0, Device.MulticastLocksHeld);
            Thread.Sleep(200);
            // Drains the datagrams sent before closing, so that later they cannot count as a
            // registration.
            while (app.Host.Available > 0)
            {
                app.Receive(d => true);
            }

            // This bind succeeds only if closing released the app's local port; otherwise the
            // constructor throws.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, app.LocalPort)))
            {
            }
            app.Host.Client.ReceiveTimeout = 1500;
            // Nothing in 1.5 s makes Receive throw on the timeout, which shows that the
            // registrations have stopped.
            Assert.Throws<SocketException>(() => app.Receive(d => d[0] == 0x06));
            app.Dispose();
        }
    }
}
