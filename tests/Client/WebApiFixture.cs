extern alias webapi;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using CommonServiceLocator;
using Xunit;

namespace bramerio.Tests.Client
{
    /// <summary>
    /// The web API stand-in on this machine, and the client pointed at it as the program joins it: the locator
    /// registers the view models, the main window's and the tray's view models are made and loaded, and the
    /// start-up request picks the stand-in out of the domain list.
    /// </summary>
    public class WebApiFixture : IDisposable
    {
        public webapi::WebApi.WebApiServer Server { get; }
        public StringWriter Log { get; } = new StringWriter();

        /// <summary>The start-up request, the first that the program makes.</summary>
        public ResponseModel<StartupModel> Startup { get; }

        public WebApiFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new webapi::WebApi.WebApiServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")) { Log = TextWriter.Synchronized(Log) };
            Server.Start();
            Default.Domains = new[] { "http://127.0.0.1:9/", Server.Url };
            new ViewModelLocator();
            Get<ApplicationViewModel>().LoadedCommand.Execute(null);
            Get<MainViewModel>();
            Startup = WebService.Initiate();
        }

        public T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>The last verification code that the stand-in printed for a phone.</summary>
        public string CodeOf(string phone)
        {
            var match = Regex.Matches(Log.ToString(), $@"验证码 \S+ {phone} \(\d\): (\d+)").Cast<Match>().LastOrDefault();
            return match?.Groups[1].Value;
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            for (int waited = 0; !condition() && waited < milliseconds; waited += 50)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "timed out");
        }

        /// <summary>A phone account made as RegisterViewModel makes it: code, check, register.</summary>
        public ResponseModel<LoginModel> Register(string phone, string password)
        {
            Assert.Equal(0, WebService.GetPhoneVerificationCode("+86", phone, (int)RegisterType.Phone).Code);
            var check = WebService.CheckPhoneVerificationCode("+86", phone, CodeOf(phone), (int)RegisterType.Phone);
            return WebService.PhoneRegister("+86", phone, password, check.Data.Id, "");
        }

        public void Dispose() => Server.Stop();
    }

    [CollectionDefinition("client")]
    public class ClientCollection : ICollectionFixture<WebApiFixture>
    {
    }
}
