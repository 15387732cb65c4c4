// Stand-in for the PC host: Host LISTENPORT CLIENTADDRESS:PORT. It prints each datagram that it
// gets on UDP LISTENPORT, echoes a signal change [0x02, code, closing code] to the client as the
// new status, and takes from standard input: signal 150|151|152, image FILE [35|50|65], quit.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AirScreen.Host
{
    public static class Program
    {
        #region クラス変数

        // Image bytes that one frame packet carries, as clsConnect_Socket.ImageDataCheck reads them.
        private const int PACKET_DATASIZE = 1350;

        private static UdpClient client_udp;
        private static IPEndPoint mipClient;
        private static byte mbytFrameNo;

        #endregion

        public static void Main(string[] args)
        {
            client_udp = new UdpClient(new IPEndPoint(IPAddress.Any, int.Parse(args[0])));
            mipClient = IPEndPoint.Parse(args[1]);

            Thread threadReceive = new Thread(UDP_Receive);
            threadReceive.IsBackground = true;
            threadReceive.Start();

            string strLine;
            while ((strLine = Console.ReadLine()) != null && strLine.Trim() != "quit")
            {
                string[] strWord = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (strWord.Length == 0 ? "" : strWord[0])
                    {
                        case "signal":
                            Send(new byte[] { 0x02, byte.Parse(strWord[1]), 0x04 });
                            break;
                        case "image":
                            SendImage(File.ReadAllBytes(strWord[1]), strWord.Length > 2 ? byte.Parse(strWord[2]) : (byte)35);
                            break;
                        case "":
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
        }

        /// <summary>
        /// Prints each datagram; a signal change is echoed to the client as the new status.
        /// </summary>
        private static void UDP_Receive()
        {
            try
            {
                while (true)
                {
                    IPEndPoint ipFrom = null;
                    byte[] bytData = client_udp.Receive(ref ipFrom);
                    string strText = bytData.Length > 0 && bytData[0] == 0x06 ? " " + Encoding.UTF8.GetString(bytData, 1, bytData.Length - 2) : "";
                    Console.WriteLine("from " + ipFrom + ": " + BitConverter.ToString(bytData) + strText);

                    if (bytData.Length == 3 && bytData[0] == 0x02)
                    {
                        Send(bytData);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("receive error: " + ex.Message);
            }
        }

        private static void Send(byte[] _Data) => client_udp.Send(_Data, _Data.Length, mipClient);

        /// <summary>
        /// Sends the file as one frame: byte 0 = 0x01, 1 = size code, 2 = frame number, 3 = number of
        /// packets, 4 = 100 + packet index, 5..7 = the image's size, low byte first, then up to 1350
        /// image bytes and a closing 0x04.
        /// </summary>
        private static void SendImage(byte[] _Image, byte _SizeCode)
        {
            int intCount = (_Image.Length + PACKET_DATASIZE - 1) / PACKET_DATASIZE;
            mbytFrameNo++;

            for (int i = 0; i < intCount; i++)
            {
                int intLength = Math.Min(PACKET_DATASIZE, _Image.Length - i * PACKET_DATASIZE);
                byte[] bytPacket = new byte[8 + intLength + 1];
                bytPacket[0] = 0x01;
                bytPacket[1] = _SizeCode;
                bytPacket[2] = mbytFrameNo;
                bytPacket[3] = (byte)intCount;
                bytPacket[4] = (byte)(100 + i);
                bytPacket[5] = (byte)_Image.Length;
                bytPacket[6] = (byte)(_Image.Length >> 8);
                bytPacket[7] = (byte)(_Image.Length >> 16);
                Array.Copy(_Image, i * PACKET_DATASIZE, bytPacket, 8, intLength);
                bytPacket[bytPacket.Length - 1] = 0x04;
                Send(bytPacket);
            }
            Console.WriteLine("frame " + mbytFrameNo + ": " + _Image.Length + " bytes in " + intCount + " packets");
        }
    }
}
