/*
 * Calls clsFrameRateCalculation and clsNetworkAdapterCheck directly, without starting the app
 * through AppSession.
 */
using System.Net;
using System.Threading;
using Xunit;

namespace AirScreen.Tests
{
    /// <summary>The parts that the jobs rest on, called directly.</summary>
    public class PartTests
    {
        [Fact]
        public void FrameRate_CountsFramesOverTheSecondThatPassed()
        {
            clsFrameRateCalculation rate = new clsFrameRateCalculation();
            for (int i = 0; i < 9; i++)
            {
                rate.FrameCount();
            }
            // Before a second has passed, nine counts still give a rate of 0.
            Assert.Equal(0f, rate.Get_FrameLate);

            Thread.Sleep(1100);
            rate.FrameCount();

            // Ten counts over at least 1.1 s give at most 10 / 1.1 ≈ 9.09; the lower bound of 5
            // leaves room for a longer sleep.
            Assert.InRange(rate.Get_FrameLate, 5f, 10f / 1.1f);
        }

        [Fact]
        public void NetworkAdapterCheck_ListsAnyNetworkFirstAndFindsNoUnknownName()
        {
            string[] strName = null;
            IPAddress[] ipAddress = null;
            clsNetworkAdapterCheck check = new clsNetworkAdapterCheck();

            // The call fills both arrays through ref, one entry per adapter, in the same order.
            Assert.True(check.NetworkAdaputer_Check(ref strName, ref ipAddress));

            Assert.Equal("Any Network", strName[0]);
            Assert.Equal(IPAddress.Any, ipAddress[0]);
            Assert.Equal(strName.Length, ipAddress.Length);
            Assert.Null(check.Get_NetworkAdaputerAddress("no such adapter"));
        }
    }
}
