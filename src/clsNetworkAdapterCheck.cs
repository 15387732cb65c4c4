/*
 * Lists the network adapters that are up and have an IPv4 address, and looks up an adapter's IPv4
 * address by name. NetworkAdaputer_Check fills two parallel arrays through ref parameters: entry i
 * of the names belongs to entry i of the addresses, and entry 0 is always an "Any Network" entry
 * bound to IPAddress.Any. Get_NetworkAdaputerAddress scans the adapters again on each call, so its
 * answer reflects their state at that moment. Both methods catch every exception and report it
 * only as false or null.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;


namespace AirScreen
{
    public class clsNetworkAdapterCheck
    {

        /********************************************************************/
        /// 　IPv4で使用可能なNetworkAdapterを探す
        /********************************************************************/
        public Boolean NetworkAdaputer_Check(ref string[] _AdapterName, ref IPAddress[] _address)
        {
            int         index = 0;

            try
            {
                // この値は型宣言をCreateCharTable() と合わせること
                _AdapterName = new string[10];
                // Both arrays get ten slots, so with the "Any Network" entry at most nine adapters
                // can be listed; the loop stops once index reaches 10.
                _address = new System.Net.IPAddress[10];
    
                _AdapterName[index] = "Any Network";
                _address[index]     = IPAddress.Any;
                index++;

                // 全Adapterの取得
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface adapter in adapters)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        // Adapters of type Unknown pass this filter along with Wi-Fi and Ethernet;
                        // loopback and all other types are skipped.
                        if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                             || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                             || (adapter.NetworkInterfaceType == NetworkInterfaceType.Unknown))
                        {
                            Boolean found = false;

                            //ネットワークカードが持つIPアドレス一覧を取得する
                            var properties = adapter.GetIPProperties();
                            var addreses = properties.UnicastAddresses;
                            foreach (UnicastIPAddressInformation address in addreses)
                            {
                                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    // If an adapter has several IPv4 addresses, the first one is
                                    // listed, as Get_NetworkAdaputerAddress takes it.
                                    _address[index] = address.Address;
                                    found = true;
                                    break;
                                }
                            }

                            // IPv4使用可能なAdapterはAdapterNameを格納
                            // The index advances only when an IPv4 address was found, so no
                            // entry is left without a name and an address.
                            if(found)
                            {
                                _AdapterName[index] = adapter.Name;
                                index++;
                            }

                            if(10 <= index)
                            {
                                break;
                            }
                        }
                    }
                }

                // Trims both arrays to the filled count, so their Length is the number of entries.
                // With one Wi-Fi adapter that has IPv4 and one Ethernet adapter without it, index
                // ends at 2 and the names become "Any Network" and the Wi-Fi name.
                Array.Resize(ref _AdapterName, index);
                Array.Resize(ref _address, index);

                return true;
            }
            catch 
            {
                return false;
            }
		}


        /********************************************************************/
        /// ネットワークアダプタアドレスを取得する
        /********************************************************************/
        public IPAddress Get_NetworkAdaputerAddress(string _AdapterName)
        {
            // Only adapters that are up and of Wi-Fi or Ethernet type are matched, by exact name.
            // No match, no IPv4 address or an exception each give null, and the "Any Network" name
            // matches no adapter, so it also yields null.
            IPAddress	ipAdderess = null;

            try
            {
                //全インターフェイスを取得する
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                //指定されたネットワークカードが使うIPアドレスを取得する
                foreach (NetworkInterface adapter in adapters)
                {
                    //ネットワークの状態がUpのものについて調べる
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        //見つかったインターフェイスのタイプでフィルタする
                        if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                             || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                        {
                            if (adapter.Name == _AdapterName) 
                            {
                                //ネットワークカードが持つIPアドレス一覧を取得する
                                var properties = adapter.GetIPProperties();
                                var addreses = properties.UnicastAddresses;
                                foreach (UnicastIPAddressInformation address in addreses)
                                {
                                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        // The first IPv4 address is taken, as in the listing.
                                        ipAdderess = address.Address;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Stops scanning once an address is found, so the first adapter in enumeration
                    // order with the requested name wins.
                    if(ipAdderess != null)
                    {
                        break;
                    }
                }

                return ipAdderess;
            }
            catch
            {
                return null;
            }
        }
    }
}
