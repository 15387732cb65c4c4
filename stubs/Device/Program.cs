// Stand-in for the Android device: starts the app on the Android stand-in, then takes one
// action a line from standard input: show, click ID, text ID VALUE, swipe ID X1 Y1 X2 Y2,
// rotate, back, ok, quit. At the end of input it closes the app as back on each screen would.
using System;
using System.Globalization;
using System.Linq;
using Android.App;

namespace AirScreen.Device
{
    public static class Program
    {
        public static void Main()
        {
            Android.App.Device.Start(typeof(MainActivity).Assembly);

            string strLine;
            while (Android.App.Device.IsRunning && (strLine = Console.ReadLine()) != null)
            {
                string[] strWord = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (strWord.FirstOrDefault())
                    {
                        case "show":
                            Console.Write(Android.App.Device.Screen());
                            break;
                        case "click":
                            Android.App.Device.Click(strWord[1]);
                            break;
                        case "text":
                            Android.App.Device.SetText(strWord[1], string.Join(" ", strWord.Skip(2)));
                            break;
                        case "swipe":
                            float[] fltPos = strWord.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                            Android.App.Device.Swipe(strWord[1], fltPos[0], fltPos[1], fltPos[2], fltPos[3]);
                            break;
                        case "rotate":
                            Android.App.Device.Rotate();
                            break;
                        case "back":
                            Android.App.Device.Back();
                            break;
                        case "ok":
                            Android.App.Device.PressOk();
                            break;
                        case "quit":
                            Android.App.Device.Close();
                            break;
                        case null:
                            break;
                        default:
                            Console.WriteLine("unknown command: " + strLine);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }

            Android.App.Device.Close();
        }
    }
}
