// Stand-in for Logi.exe, the program that the client's place-of-ownership window runs (Global.LogiPath) and whose
// output it shows. The original looks up where this machine's network is registered; that needs a location
// service that can't be had. This one prints what the machine itself knows: its name and the IPv4 addresses of
// its network cards that are up.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Logi
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("本机：" + Environment.MachineName);
            foreach (var card in NetworkInterface.GetAllNetworkInterfaces().Where(c => c.OperationalStatus == OperationalStatus.Up))
            {
                foreach (var address in card.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    Console.WriteLine($"{card.Name}：{address.Address}");
                }
            }
        }
    }
}
