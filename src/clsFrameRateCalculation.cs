/*
 * Counts frames and, once at least one second has passed since the base time, turns the count into
 * a frames-per-second figure that the Get_FrameLate property returns. Callers call FrameCount once
 * per frame and can read the property at any time.
 */
using System;

namespace AirScreen
{
	public class clsFrameRateCalculation
	{
		private long mlngBaseTime;
		private int mintCount;
		private float mfltFrameLate;

        /**********************************************************/
        /* contractor */
        /**********************************************************/
        public clsFrameRateCalculation()
		{
			mlngBaseTime = System.DateTime.Now.Ticks;
		}

        /********************************************/
        // Property : フレームレート
        /********************************************/
        public float Get_FrameLate
		{
			get
			{
				// Holds 0 until the first full second has been measured.
				return mfltFrameLate;
			}
		}

        /********************************************/
        // フレームレート算出
        /********************************************/
        public void FrameCount()
		{
			long lngTick;

			try
			{
				mintCount ++;
				lngTick = System.DateTime.Now.Ticks;

				if(lngTick - mlngBaseTime >= (10000 * 1000))
				{
					// 10,000,000 ticks of 100 ns make one second, so 30 frames over 12,000,000
					// ticks give 30 × 10,000,000 / 12,000,000 = 25.
					mfltFrameLate = (((float)mintCount * (float)(10000 * 1000))) / (lngTick - mlngBaseTime);
					mlngBaseTime = lngTick;
					mintCount = 0;
				}
			}
			catch
			{
				mfltFrameLate = 0;
				mintCount = 0;
			}
		}
    }
}
