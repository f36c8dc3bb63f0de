using DisableAndEnableIPv6;
using Microsoft.Win32;
using Xunit;

namespace bramerio.Tests.IPv6
{
    public class NetworkCardTests
    {
        const string CardClass = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}";

        [Fact]
        public void NetworkCardsAreListedByTheirDeviceInstanceID()
        {
            using (var card = Registry.LocalMachine.CreateSubKey(CardClass + @"\9990"))
            {
                card.SetValue("DeviceInstanceID", @"PCI\VEN_TEST&DEV_0001\1");
            }
            Registry.LocalMachine.CreateSubKey(CardClass + @"\9991").Close();
            try
            {
                var cards = IPv6Service.GetAllNetworkCards();
                Assert.Contains(@"PCI\VEN_TEST&DEV_0001\1", cards);
                Assert.DoesNotContain(null, cards);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(CardClass + @"\9990");
                Registry.LocalMachine.DeleteSubKeyTree(CardClass + @"\9991");
            }
        }
    }
}
