using System;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;
using bramerio;

namespace WebApi
{
    public static class Program
    {
        /// <summary>
        /// WebApi.exe [port] [--register-client]: serves on http://127.0.0.1:port/ (8088 by default);
        /// --register-client saves that address as the client's domain list on this machine, in the client's own settings.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out var value) ? value : 8088;
            var server = new WebApiServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            if (Array.IndexOf(args, "--register-client") >= 0)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Dordevio\Dordevio\Dordevio"))
                {
                    key.SetValue("Domains", RSAService.RSAEncrypt(JsonConvert.SerializeObject(new[] { server.Url })));
                }
                Console.WriteLine($"client domain list set to {server.Url}");
            }
            server.Start();
            Console.WriteLine($"web API stand-in on {server.Url}; verification codes are printed here; Enter stops it");
            Console.ReadLine();
            server.Stop();
        }
    }
}
