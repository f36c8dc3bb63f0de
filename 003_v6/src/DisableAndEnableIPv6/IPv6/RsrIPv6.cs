using System.IO;

namespace DisableAndEnableIPv6.IPv6
{
    /// <summary>
    /// 资源：DisableIPv6.dll 的 64 位与 32 位版本
    /// </summary>
    internal class RsrIPv6
    {
        internal static byte[] DisableIPv6_x64
        {
            get { return Read("DisableIPv6_x64"); }
        }

        internal static byte[] DisableIPv6_x32
        {
            get { return Read("DisableIPv6_x32"); }
        }

        private static byte[] Read(string name)
        {
            using (Stream stream = typeof(RsrIPv6).Assembly.GetManifestResourceStream(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
