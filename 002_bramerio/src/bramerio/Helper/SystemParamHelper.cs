/*
 * Supplies a per-machine identifier and the client version. Mac takes the hardware address of the
 * first running IPv4 Ethernet or Wi-Fi adapter; failing that, it reuses a value stored through
 * DDIC under EKey.MAC or creates and stores a random one. The result is cached in a static field,
 * so later reads skip the lookup.
 */
using System;
using System.Net.NetworkInformation;


namespace bramerio
{
    public class SystemParamHelper
    {
        /// <summary>
        /// Null until Mac has been read once; then holds whichever value was chosen.
        /// </summary>
        private static String _mac;
        public static String Mac
        {
            get
            {
                if (_mac != null)
                {
                    return _mac;
                }
                String mac = "";
                try
                {
                    NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface adapter in nics)
                    {
                        if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet || adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                            {
                                if (adapter.OperationalStatus == OperationalStatus.Up)
                                {
                                    // Formats the first six address bytes as hyphenated hex pairs;
                                    // a shorter address throws, which the catch swallows, leaving
                                    // mac empty.
                                    mac = BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes(), 0, 6);
                                    if (!String.IsNullOrWhiteSpace(mac))
                                        break;
                                }
                            }
                        }
                    }
                }
                catch
                { }

                // Reached when no adapter qualified or the enumeration threw.
                if (String.IsNullOrWhiteSpace(mac))
                {
                    String key = DDIC.Read<String>(EKey.MAC);
                    if (String.IsNullOrWhiteSpace(key))
                    {
                        // Six decimal values from 0 to 255 joined by hyphens, e.g.
                        // 12-200-7-0-255-31, unlike the hex pairs read from an adapter.
                        Random rd = new Random();
                        for (int i = 0; i < 6; i++)
                        {
                            if (i == 0)
                            {
                                mac = (rd.Next() % 256).ToString();
                            }
                            else
                            {
                                mac = mac + "-" + (rd.Next() % 256).ToString();
                            }
                        }
                        DDIC.Write(EKey.MAC, mac);
                    }
                    else
                    {
                        mac = key;
                    }
                }

                _mac = mac;
                return mac;
            }
        }
        /// <summary>
        /// Taken from the MajorVersion entry of the application settings.
        /// </summary>
        public static String ClientVersion
        {
            get { return bramerio.Properties.Settings.Default.MajorVersion; }
        }
    }
}
