/*
 * Holds process-wide state shared by the event loop services: rules, accelerated applications, DNS
 * tables and managers, the two line tunnels and the per-tunnel delay statistics. Initialization
 * fills these references, so it must run before any service reads them; until then they are null.
 */
using System;

namespace IPLib
{
    public static class GlobalParameters
    {
        public static int MAX_TPC_CONNECT_COUNT { get; set; } = 200;
        public static RulesManager Rules { get; set; }

        public static ApplyTables Application { get; set; }
        public static uint[] DnsList { get; set; }
        public static DNSServerTables DNSServer { get; set; }
        /// <summary>
        /// Starts as (0, 0) and is overwritten by ReorganizePacketsService with the port and
        /// protocol of the socket that last delivered a server packet.
        /// </summary>
        public static PortProtocolToken ReceivePortProtocolToken { get; set; } = new PortProtocolToken(0, 0);
        public static LineTunnleToken MovieLineTunnel { get; set; }
        public static LineTunnleToken GameLineTunnel { get; set; }

        /// <summary>
        /// The matching ServerHeartbeat timer replaces each of these with a fresh snapshot on every
        /// tick.
        /// </summary>
        public static DelayInformation GameUDPEntranceDelayInfomation { get; set; }
        public static DelayInformation GameTCPEntranceDelayInfomation { get; set; }
        public static DelayInformation MovieUDPEntranceDelayInfomation { get; set; }
        public static DelayInformation MovieTCPEntranceDelayInfomation { get; set; }

        public static bool NO_USED_MORE_TCP { get; set; } = false;

        public static LocalDnsManager DnsManager { get; set; }




        public static bool UPLOAD_DEBUG { get; set; } = false;
        public static bool LOCAL_DNS { get; set; } = false;

        /// <summary>
        /// A null manager or dnsArray throws on first access. Application names are lower-cased
        /// before being added, and each DNS string is converted to a 32-bit address, keeping the
        /// array order.
        /// </summary>
        public static void Initialization(LineTunnleToken movieLineTunnel, LineTunnleToken gameLineTunnel, RulesManager manager, string[] dnsArray)
        {
            Rules = manager;
            Application = new ApplyTables();
            if (manager.Apps != null)
            {
                foreach (var app in manager.Apps)
                {
                    Application.AdditionApplication(app.ToLower());
                    KLog.EVENTLOOP("加速的应用 " + app);
                }
            }
            DnsList = new uint[dnsArray.Length];
            for (int i = 0; i < dnsArray.Length; i++)
            {
                DnsList[i] = Algorithm.IPAddress.ToU32(dnsArray[i]);
            }
            DNSServer = new DNSServerTables();
            MovieLineTunnel = movieLineTunnel;
            GameLineTunnel = gameLineTunnel;
            GameUDPEntranceDelayInfomation = new DelayInformation();
            GameTCPEntranceDelayInfomation = new DelayInformation();
            MovieUDPEntranceDelayInfomation = new DelayInformation();
            MovieTCPEntranceDelayInfomation = new DelayInformation();
            DnsManager = new LocalDnsManager();

        }

    }
}
