/*
 * Wraps one UDP socket per device: ConnectStart binds a UdpClient to the given local endpoint and
 * starts a background thread that runs UDP_Recepve. In client mode it also joins a multicast
 * group. The receive loop blocks on Receive, queues ordinary datagrams in mQueue_SocketData, and
 * passes datagrams whose first byte is 1 to ImageDataCheck. ImageDataCheck rebuilds multi-packet
 * images in mlstImageData and queues each finished image in mQueue_SocketData_Image. Callers read
 * the queues, the flags and remote_udp while the receive thread writes them. DisConnectStart first
 * clears the thread reference and then closes the socket, which ends the loop; both teardown paths
 * clear the local endpoint, so a stopped instance cannot be started again.
 */
using Android.Util;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using static AirScreen.MainActivity;

namespace AirScreen
{
    //--------------------------------------------------
    // Class:クライアント接続用のソケット(デバイス毎に接続がされる)
    //--------------------------------------------------
    class clsConnect_Socket : IDisposable
    {
        //----- Private変数定義エリア --------------------
        private bool disposed = false;
        /// <summary>
        /// ConnectStart, DisConnectStart and SendMessage switch on this value against enum_TCP;
        /// with any other value client_udp is never created, so ConnectStart throws on it and
        /// returns -1.
        /// </summary>
        private int mintTcpClientType;              //クライアントの接続方式(親機(サーバー)側、子機(クライアント)側)
        /// <summary>
        /// In client mode this is parsed as the multicast group address that is joined on start and
        /// dropped on disconnect.
        /// </summary>
        private string mstrDevice_IPAddress;        //接続先のIPアドレス
        private int mintDevice_PortNo;              //接続先のPort番号
        private int mintDevice_ConnectNo;           //接続番号
        /// <summary>
        /// This flag and the server flag are set and cleared together on every path, so ConnectFlg
        /// gives the same answer whichever one it picks.
        /// </summary>
        private bool mbolClient_ConnectFlg;         //クライアント接続フラグ(フラグ確認用)
        private bool mbolServer_ConnectFlg;         //サーバー接続フラグ(フラグ確認用)
        /// <summary>
        /// DisConnectStart nulls this before closing the socket; UDP_Recepve reads a null here as
        /// the signal that an empty datagram means shutdown.
        /// </summary>
        private Thread threadDeviceCheck;           //別スレッド格納用(スレッド内でソケット通信をして受信データ確認から欠滅の確認を行う)
        public UdpClient client_udp;                //UDP用の通信用clientソケット接近用の変数(remote_udpとセットで接続する)
        /// <summary>
        /// Passed by ref to Receive, so after each datagram it holds the sender's address and port;
        /// it starts as Any with the device port.
        /// </summary>
        public IPEndPoint remote_udp;               //UDP用の接続用のリモート側IP端末情報変数(通信時に使用する)
        private IPEndPoint local_ep_udp;            //ローカル用のアドレス(IPEndPoint)情報
        /// <summary>
        /// Only GetData_Check reads this; every teardown path sets it to null.
        /// </summary>
        private byte[] mbytGetDataBuffer;           //受信バッファ
        /// <summary>
        /// Written by the receive thread and read by other threads, which is why a ConcurrentQueue
        /// is used; Dispose sets both queues to null, so the receive loop checks for null before
        /// draining them.
        /// </summary>
        public ConcurrentQueue<byte[]> mQueue_SocketData = new ConcurrentQueue<byte[]>();                       //通常時データ格納用
        public ConcurrentQueue<byte[]> mQueue_SocketData_Image = new ConcurrentQueue<byte[]>();                 //Image受信データ格納用
        public bool ConnectFlg => (mintTcpClientType == 0) ? mbolServer_ConnectFlg : mbolClient_ConnectFlg;     //接続フラグのフラグ確認の確認
        /// <summary>
        /// UDP_Recepve handles datagrams only when this is non-zero and drops every datagram when
        /// it is zero; GetData_Check uses it as the delimiter byte.
        /// </summary>
        private byte mbytCutCharacter;              //受信データの欠滅確認用の文字(UDPは文字数での判定となるため、基本的に-1のまま)

        private string mstrClientIpAddress;         //Client側の接続してきたデバイスのipAddress
        public string Get_ClientIpAddress => mstrClientIpAddress;   //サーバー設定時に、ClientのacceptされたipAddressを取得する(主に画像用の接続のため)

        private int mintClientRemotePort;           //Client側の接続してきたデバイスのremote_Port
        public int Get_ClientPort => mintClientRemotePort;//サーバー設定時に、ClientのacceptされたPort番号を取得する(主に画像用の接続のため)

        /// <summary>
        /// The packet index decoded from byte 4 of the current image packet.
        /// </summary>
        private int mintNowImageIndex;              //画像データの取得時に格納する画像データのindex

        /// <summary>
        /// The last seen value of byte 1 of an image packet; when it changes, all partial images
        /// are thrown away.
        /// </summary>
        private int mintImageSize_Buffer;           //受信画像サイズ確認用
        /// <summary>
        /// Index in mlstImageData of the image to release next, or -1 when none is ready.
        /// </summary>
        private int mintSendIndex = -1;             //送信するImageData用の配列のindex

        /// <summary>
        /// Partial images, oldest first; each buffer holds a 10-byte header followed by packet
        /// payloads at 1350-byte strides.
        /// </summary>
        private System.Collections.Generic.List<ImageData> mlstImageData = new System.Collections.Generic.List<ImageData>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_TcpClientType">0=親機(サーバー)側, 1=子機(クライアント)側</param>
        /// <param name="_IPAddress">接続先IPAddress</param>
        /// <param name="_PortNo">接続先PortNo</param>
        /// <param name="_ConnectNo">接続番号</param>
        /// <param name="_CutCharacter">受信データの欠滅確認用(ASCIIコードで格納)(UDPは基本-1のまま)</param>
        public clsConnect_Socket(int _TcpClientType, string _IPAddress, int _PortNo, int _ConnectNo, byte _CutCharacter, IPEndPoint _local_ep = null)
        {
            //----- 引数の格納 -----
            mintTcpClientType = _TcpClientType;
            mstrDevice_IPAddress = _IPAddress;
            mintDevice_PortNo = _PortNo;
            mintDevice_ConnectNo = _ConnectNo;
            mbytCutCharacter = _CutCharacter;
            // Must be non-null before ConnectStart: the UdpClient binds to it and the start log
            // reads its Address and Port.
            local_ep_udp = _local_ep;
        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 管理リソースの破棄
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (disposed == false)
            {
                //リソースを破棄する
                if (disposing == true)
                {
                    //マネージ(切断されていないソケットは閉じて受信スレッドを終了させる)
                    if (client_udp != null)
                    {
                        // Closing the socket here makes the blocked Receive throw, which ends the
                        // receive thread.
                        DisConnectStart();
                    }
                    threadDeviceCheck = null;
                    mbytGetDataBuffer = null;
                    // The queues are nulled only after the disconnect, and the receive loop
                    // null-checks them while it drains.
                    mQueue_SocketData = null;
                    mQueue_SocketData_Image = null;
                }
            }
        }

        /// <summary>
        /// ソケット通信スタート
        /// </summary>
        /// <returns>1:正常, -1:異常</returns>
        public int ConnectStart()
        {
            int intRetc;

            try
            {
                intRetc = mintTcpClientType;
                switch (intRetc)
                {
                    case (int)enum_TCP.enum_TCP_UDP_Client://UDP送受信
                        client_udp = new UdpClient(local_ep_udp);
                        // A placeholder that Receive overwrites with each sender's endpoint.
                        remote_udp = new IPEndPoint(IPAddress.Any, mintDevice_PortNo);

                        //broadcastアドレスにブロードキャスト要求を送る(wifi APの場合は、うまくつながらないのでmulti casst用のアドレスに対して、パケットを投げる)
                        IPAddress ip_broadcast = System.Net.IPAddress.Parse(mstrDevice_IPAddress);
                        //multicast アドレスを登録する
                        client_udp.JoinMulticastGroup(ip_broadcast, 50);
                        // The multicast group joined above uses a time-to-live of 50; the
                        // broadcast option is set only in this client mode.
                        client_udp.DontFragment = true;
                        client_udp.EnableBroadcast = true;   //ブロードキャストを許可するためのオプションを設定

                        // Aborting the old thread before starting a new one keeps a single receive
                        // loop reading client_udp.
                        if (threadDeviceCheck != null)
                        {
                            //次に予約されている実行を中止
                            threadDeviceCheck.Abort();
                            threadDeviceCheck = null;
                        }
                        //----- 別スレッド用の変数格納、スタート -----
                        threadDeviceCheck = new Thread(new ThreadStart(UDP_Recepve));
                        // Started only after client_udp exists, because UDP_Recepve calls Receive
                        // on it at once.
                        threadDeviceCheck.Start();
                        Log.Info("Socket_Connect", "UDP Receipe Start. Local IPAddress:" +local_ep_udp.Address + ", Local Port:" + local_ep_udp.Port);
                        break;
                    // Server mode binds the same way but joins no multicast group and sets no
                    // broadcast or fragment options.
                    case (int)enum_TCP.enum_UDP_Server://UDP受信
                        client_udp = new UdpClient(local_ep_udp);
                        remote_udp = new IPEndPoint(IPAddress.Any, mintDevice_PortNo);

                        if (threadDeviceCheck != null)
                        {
                            //次に予約されている実行を中止
                            threadDeviceCheck.Abort();
                            threadDeviceCheck = null;
                        }
                        //----- 別スレッド用の変数格納、スタート -----
                        threadDeviceCheck = new Thread(new ThreadStart(UDP_Recepve));
                        threadDeviceCheck.Start();
                        Log.Info("Socket_Connect", "UDP Receipe Start. Local IPAddress:" +local_ep_udp.Address + ", Local Port:" + local_ep_udp.Port);
                        break;
                }
                //Socketの全データ送信の制限時間の定義
                client_udp.Client.SendTimeout = 1000;

                //----- 通信用のフラグを立てる -----
                mbolClient_ConnectFlg = true;
                // These lines run only when one of the two cases built client_udp; for any other
                // type the SendTimeout line above throws on null and the catch returns -1.
                mbolServer_ConnectFlg = true;

                return 1;
            }
            catch (System.Exception)
            {
                mbolClient_ConnectFlg = false;
                mbolServer_ConnectFlg = false;
                // The failure path tears everything down, including local_ep_udp, so this instance
                // cannot be bound again and a new one is needed.
                if (remote_udp != null)
                {
                    remote_udp = null;
                }
                if (local_ep_udp != null)
                {
                    local_ep_udp = null;
                }
                if (client_udp != null)
                {
                    client_udp.Close();
                    client_udp = null;
                }
                if (threadDeviceCheck != null)
                {
                    threadDeviceCheck.Abort();
                    threadDeviceCheck = null;
                }
                return -1;
            }

        }

        /// <summary>
        /// ソケット通信の切断処理
        /// </summary>
        /// <returns>true:正常, false:異常</returns>
        public bool DisConnectStart()
        {
            try
            {
                //----- スレッド終了(下のソケットClose で受信が止まりスレッドが終了する) -----
                if (threadDeviceCheck != null)
                {
                    // Cleared first so that the receive loop, once the socket closes, sees a null
                    // thread and treats the result as a stop rather than as data.
                    threadDeviceCheck = null;
                }

                //----- ソケット閉じる -----
                int intRetc = mintTcpClientType;
                switch (intRetc)
                {
                    case (int)enum_TCP.enum_TCP_UDP_Client://UDP通信（クライアント送受信）
                        // Client mode leaves the multicast group before closing; if client_udp is
                        // already null this throws and the catch path returns false.
                        IPAddress ip_broadcast = System.Net.IPAddress.Parse(mstrDevice_IPAddress);
                        //multicast アドレスを削除する
                        client_udp.DropMulticastGroup(ip_broadcast);
                        break;
                    case (int)enum_TCP.enum_UDP_Server://UDP通信（サーバー）
                        break;
                }
                if (client_udp != null)
                {
                    // Close unblocks Receive on the receive thread, which throws and leaves its
                    // loop.
                    client_udp.Close();
                }

                //----- 別スレッドで使用したクラス変数の開放 -----
                mstrClientIpAddress = null;
                mintClientRemotePort = 0;
                remote_udp = null;
                local_ep_udp = null;
                client_udp = null;
                mbytGetDataBuffer = null;

                //----- 通信用のフラグを落とす -----
                mbolClient_ConnectFlg = false;
                mbolServer_ConnectFlg = false;

                return true;
            }
            catch
            {
                // Same teardown as the failure path of ConnectStart, so the flags end up false
                // whichever way the disconnect fails.
                mbolClient_ConnectFlg = false;
                mbolServer_ConnectFlg = false;
                if (remote_udp != null)
                {
                    remote_udp = null;
                }
                if (local_ep_udp != null)
                {
                    local_ep_udp = null;
                }
                if (client_udp != null)
                {
                    client_udp.Close();
                    client_udp = null;
                }
                if (threadDeviceCheck != null)
                {
                    threadDeviceCheck.Abort();
                    threadDeviceCheck = null;
                }
                return false;
            }
        }

        /// <summary>
        /// ソケット通信のスレッド確認
        /// </summary>
        /// <returns>true:正常, false:異常</returns>
        public bool ConnectCheck()
        {
            try
            {
                // A missing or finished thread means the receive loop has exited after an error or
                // a shutdown, so the flags are cleared to match.
                if (threadDeviceCheck == null || threadDeviceCheck.IsAlive == false)
                {
                    //----- 別スレッドのClose -----
                    mbolClient_ConnectFlg = false;
                    mbolServer_ConnectFlg = false;
                    mbytGetDataBuffer = null;
                    return false;
                }
                return true;
            }
            catch (System.Exception)
            {
                mbolClient_ConnectFlg = false;
                mbolServer_ConnectFlg = false;
                if (threadDeviceCheck != null)
                {
                    threadDeviceCheck.Abort();
                    threadDeviceCheck = null;
                }
                return false;
            }
        }

        /// <summary>
        /// メッセージを送信する
        /// </summary>
        /// <param name="_Message">送信するメッセージ</param>
        /// <param name="strError">Error詳細を返す</param>
        /// <returns>true:正常, false:異常</returns>
        public bool SendMessage(byte[] _Message, ref string strError, string _Address = null, int _Port = 0)
        {
            try
            {
                // A null message returns false without filling strError.
                if (_Message == null)
                {
                    return false;
                }
                // If the type matches neither case, nothing is sent, yet the method still returns
                // true.
                switch (mintTcpClientType)
                {
                    case (int)enum_TCP.enum_TCP_UDP_Client://UDP通信（クライアント送受信）
                        // _Address and _Port name the destination for each send; both modes send
                        // the same way.
                        client_udp.Send(_Message, _Message.Length, _Address, _Port);
                        break;
                    case (int)enum_TCP.enum_UDP_Server://UDP通信（サーバー）
                        client_udp.Send(_Message, _Message.Length, _Address, _Port);
                        break;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // strError is written only here, when the send throws.
                strError = "Socket SendMessage Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// 受信処理(UDP用)
        /// </summary>
        public void UDP_Recepve()
        {
            // The loop ends only through the break in one of the catch blocks.
            while (true)
            {
                try
                {
                    // Blocks until a datagram arrives, or throws when the socket is closed.
                    byte[] _Data = client_udp.Receive(ref remote_udp);
                    Log.Info("Socket_Connect", "Data Receive. Address:" + remote_udp.Address + ", Port:" + remote_udp.Port);

                    //接続中の空データは読み捨てる(切断処理で閉じたソケットが返す空データは、下の判定で例外となり受信を終了する)
                    if (_Data.Length == 0 && threadDeviceCheck != null)
                    {
                        continue;
                    }

                    // A first byte of 1 marks an image packet; every other datagram is queued
                    // whole.
                    if (mbytCutCharacter != 0)
                    {
                        if (_Data[0] == 1) //画像データは、Header情報に判定用情報を追加する(1とか)
                        {
                            ImageDataCheck(_Data);
                        }
                        else
                        {
                            mQueue_SocketData.Enqueue(_Data);
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Reached when ConnectStart, ConnectCheck or DisConnectStart aborts the
                    // thread; both queues are drained so consumers see no stale data after the
                    // link goes down.
                    Log.Warn("Socket_Connect", "Server Disconnect. [ThreadAbortException Type]");
                    if (mQueue_SocketData != null)
                    {
                        byte[] byt = null;
                        while (mQueue_SocketData.Count > 0)
                        {
                            mQueue_SocketData.TryDequeue(out byt);
                        }
                    }
                    if (mQueue_SocketData_Image != null)
                    {
                        byte[] byt = null;
                        while (mQueue_SocketData_Image.Count > 0)
                        {
                            mQueue_SocketData_Image.TryDequeue(out byt);
                        }
                    }
                    mbolClient_ConnectFlg = false;
                    mbolServer_ConnectFlg = false;
                    break;
                }
                catch (System.Exception ex)
                {
                    // Any other error, including the one Receive throws on a closed socket, ends
                    // the loop the same way.
                    Log.Error("Socket_Connect", "Message Get Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace);
                    if (mQueue_SocketData != null)
                    {
                        byte[] byt = null;
                        while (mQueue_SocketData.Count > 0)
                        {
                            mQueue_SocketData.TryDequeue(out byt);
                        }
                    }
                    if (mQueue_SocketData_Image != null)
                    {
                        byte[] byt = null;
                        while (mQueue_SocketData_Image.Count > 0)
                        {
                            mQueue_SocketData_Image.TryDequeue(out byt);
                        }
                    }
                    mbolClient_ConnectFlg = false;
                    mbolServer_ConnectFlg = false;
                    break;
                }
            }
        }

        /// <summary>
        /// 受信した画像データの状態を確認し、問題のないデータが格納されていれば送信バッファに格納する
        /// </summary>
        /// <param name="_Data">受信したデータ</param>
        private void ImageDataCheck(byte[] _Data)
        {

            // Reads the image packet as: byte 1 a receive state, byte 2 the image id, byte 3 the
            // last packet index, byte 4 the packet index plus 100, bytes 5–7 the total size low
            // byte first, and the payload from byte 8, with the final datagram byte not copied.
            try
            {
                //1パケットのデータサイズ
                int intPacketSize = 1200 + 150;

                //パケット番号が最終パケット番号の範囲外のデータは格納しない
                int intPacketIndex = _Data[4] - 100;
                // Example: byte 4 = 103 gives index 3, which is kept only if byte 3 is at least 3
                // and the datagram has at least 9 bytes.
                if (_Data.Length < 9 || intPacketIndex < 0 || _Data[3] < intPacketIndex)
                {
                    return;
                }

                //前回と違う受信状態であれば、格納されているデータをクリア
                if (mintImageSize_Buffer != _Data[1])
                {
                    // A new byte 1 value discards every partial image and starts over.
                    mlstImageData.Clear();
                    mintImageSize_Buffer = _Data[1];
                }
                //----- 格納場所の取得 -----
                //Index1以上の受信の場合は、指定された格納場所を探す
                bool bolContinuousFlg = false;//規定サイズ分のデータがそろっているか
                int intContinuousIndex = 0;//格納場所
                // Looks for an existing buffer whose stored byte 2 matches this packet's image id.
                for (int ii = 0; ii < mlstImageData.Count; ii++)
                {
                    if (mlstImageData[ii].bytImageData[2] == _Data[2])
                    {
                        bolContinuousFlg = true;
                        intContinuousIndex = ii;
                        break;
                    }
                }

                //存在がしない場合は、新規格納場所を取得
                if (!bolContinuousFlg)
                {
                    //存在しない場合は、新規受け取り
                    if (mlstImageData.Count == 0)
                    {
                        // With an empty list, a packet with any id starts a new buffer.
                        bolContinuousFlg = true;
                    }
                    else
                    {
                        //現在の要求EventNo.より前になっていたら、新規エリアを追加する
                        for (int ii = 0; ii < mlstImageData.Count; ii++)
                        {
                            // A new buffer is made when the id is above some stored id, or more
                            // than 60 below it, which covers the byte wrapping past 255. Example
                            // with 100 stored: id 30 allocates because 30 < 40, while id 70 is
                            // ignored as stale.
                            if (mlstImageData[ii].bytImageData[2] < _Data[2] || _Data[2] < mlstImageData[ii].bytImageData[2] - 60)
                            {
                                bolContinuousFlg = true;
                                break;
                            }
                        }
                    }

                    //新規エリアの場合は、エリアを確保する
                    if (bolContinuousFlg)
                    {
                        //----- サイズを取得 -----
                        string strTemp = "";
                        // Bytes 7, 6 and 5 form a 24-bit size, high byte first; for example 0x01,
                        // 0x23, 0x45 gives "012345", which is 74565.
                        strTemp = _Data[7].ToString("X2") + _Data[6].ToString("X2") + _Data[5].ToString("X2");
                        int intSize = Convert.ToInt32(strTemp, 16);

                        //パケット数に収まらないサイズ、または受信データが収まらないサイズは確保しない
                        if ((_Data[3] + 1) * intPacketSize < intSize || intSize < (intPacketIndex * intPacketSize) + _Data.Length - 9)
                        {
                            // Example: byte 3 = 2 allows 3 × 1350 = 4050 bytes, so a size of 5000
                            // is refused; a packet at index 1 with 1350 payload bytes also needs a
                            // size of at least 2700.
                            return;
                        }

                        ImageData imgDat = new ImageData();
                        // The extra 10 bytes hold the header that is written in front of the
                        // payload.
                        imgDat.bytImageData = new byte[intSize + 10];
                        mlstImageData.Add(imgDat);
                        intContinuousIndex = mlstImageData.Count - 1;
                        mlstImageData[intContinuousIndex].intImageSize_FromHost = intSize;
                    }
                }

                //価格納位置が決まった場合は、データを格納する
                if (bolContinuousFlg && intContinuousIndex != -1)
                {
                    // Header bytes 0–3 are copied from the packet; byte 4 of the buffer is used as
                    // the count of packets received.
                    mlstImageData[intContinuousIndex].bytImageData[0] = 1;
                    mlstImageData[intContinuousIndex].bytImageData[1] = _Data[1];
                    mlstImageData[intContinuousIndex].bytImageData[2] = _Data[2];
                    mlstImageData[intContinuousIndex].bytImageData[3] = _Data[3];

                    mintNowImageIndex = _Data[4] - 100;

                    //未受信のパケットのみ受信数を数える(再送・重複パケットは数えない)
                    if (mlstImageData[intContinuousIndex].bytImageData[(mintNowImageIndex * intPacketSize) + 10] == (byte)0)
                    {
                        // A slot whose first payload byte is still zero counts as not received;
                        // only then is the count raised and the payload copied, so a repeated
                        // packet changes nothing.
                        mlstImageData[intContinuousIndex].bytImageData[4]++;
                        if (mintNowImageIndex == 0)
                        {
                            // The first and last flags decide whether an older buffer may be
                            // released early below.
                            mlstImageData[intContinuousIndex].bolDataSet_First = true;
                        }
                        if (mintNowImageIndex == _Data[3])
                        {
                            mlstImageData[intContinuousIndex].bolDataSet_Last = true;
                        }
                        // Copies datagram bytes 8 through Length−2 to offset index × 1350 + 10 of
                        // the buffer.
                        System.Array.ConstrainedCopy(_Data, 8, mlstImageData[intContinuousIndex].bytImageData, (mintNowImageIndex * intPacketSize) + 10, _Data.Length - 9);

                        //----- 最終パケットの受信確認 -----
                        if (mlstImageData[intContinuousIndex].bytImageData[4] == _Data[3])
                        {
                            // The buffer is released once its count equals byte 3; for example,
                            // with byte 3 = 4 that happens on the fourth distinct packet.
                            mintSendIndex = intContinuousIndex;
                        }
                        else if (intContinuousIndex != 0 && (3 <= mlstImageData[intContinuousIndex].bytImageData[4] && (mlstImageData[intContinuousIndex - 1].bytImageData[3] <= mlstImageData[intContinuousIndex - 1].bytImageData[4] + (4))) && (mlstImageData[intContinuousIndex - 1].bolDataSet_First && mlstImageData[intContinuousIndex - 1].bolDataSet_Last))
                        {
                            // The previous buffer is released early when the current one has at
                            // least 3 packets and the previous one has its first and last packets
                            // and lacks at most 4 more. Example: last index 20 with 16 received
                            // passes, since 20 <= 16 + 4.
                            mintSendIndex = intContinuousIndex - 1;
                        }
                        else
                        {
                            mintSendIndex = -1;
                        }

                        if (mintSendIndex != -1)
                        {
                            //----- サイズを格納する -----
                            string strTemp = System.Convert.ToString(mlstImageData[mintSendIndex].intImageSize_FromHost, 16);
                            strTemp = strTemp.PadLeft(6, '0');
                            mlstImageData[mintSendIndex].bytImageData[5] = (byte)Convert.ToInt32(strTemp.Substring(4, 2), 16);
                            mlstImageData[mintSendIndex].bytImageData[6] = (byte)Convert.ToInt32(strTemp.Substring(2, 2), 16);
                            mlstImageData[mintSendIndex].bytImageData[7] = (byte)Convert.ToInt32(strTemp.Substring(0, 2), 16);

                            // ToArray queues a copy, so the queued array is not tied to the list
                            // entry removed just after.
                            mQueue_SocketData_Image.Enqueue(mlstImageData[mintSendIndex].bytImageData.ToArray());

                            for (int ii = 0; ii <= mintSendIndex; ii++)
                            {
                                //----- 送信済みまでの配列を削除 -----
                                if (mlstImageData.Count != 0)
                                {
                                    // Removes the released buffer and every older one in front of
                                    // it.
                                    mlstImageData.RemoveAt(0);
                                }
                            }
                        }
                        else if (5 <= mlstImageData.Count)
                        {
                            // When nothing is released and five or more images are pending, the
                            // three oldest are dropped to bound memory.
                            for (int ii = 0; ii < 3; ii++)
                            {
                                //----- 先頭の配列を削除 -----
                                if (mlstImageData.Count != 0)
                                {
                                    mlstImageData.RemoveAt(0);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 受信データ確認処理(TCPの場合用)
        /// </summary>
        /// <param name="_Data">受信データ</param>
        /// <param name="strError">エラー詳細</param>
        private void GetData_Check(byte[] _Data, ref string strError)
        {
            // Routes one datagram only when it ends with the delimiter byte.
            int intRetc = 0;

            try
            {
                // The first occurrence of the delimiter, or -1 when it is absent; absent or not at
                // the end means nothing happens.
                intRetc = System.Array.IndexOf<byte>(_Data, mbytCutCharacter);

                //----- 分割されていない状況を確認(\nが最後尾に来ていないと未確定の状態) -----
                if (intRetc == (_Data.Length - 1))//\nを探す
                {
                    // Only a complete datagram with no stored fragment is routed; when a fragment
                    // is stored, it is discarded and the new data goes nowhere.
                    if (mbytGetDataBuffer == null)
                    {
                        if (_Data[0] == 1)
                        {
                            ImageDataCheck(_Data);
                        }
                        else
                        {
                            mQueue_SocketData.Enqueue(_Data);
                        }
                    }
                    else
                    {
                        //Buffer付き、失敗判定
                        mbytGetDataBuffer = null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is reported only through strError; nothing is queued.
                strError = "GetData_Check Error. ex:" + ex.Message.ToString() + " StackTrace:" + ex.StackTrace;
            }
        }
    }
}
