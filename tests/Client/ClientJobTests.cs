using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace bramerio.Tests.Client
{
    /// <summary>
    /// The client's jobs against the web API stand-in. Where a view model's command touches WPF (its dialogs), which
    /// Mono lacks, the test takes the command's own steps: WebService, then the message that the command sends.
    /// </summary>
    [Collection("client")]
    public class ClientJobTests
    {
        readonly WebApiFixture api;
        ApplicationViewModel Application => api.Get<ApplicationViewModel>();

        public ClientJobTests(WebApiFixture api)
        {
            this.api = api;
        }

        static string Get(string url) => new WebClient().DownloadString(url);

        [Fact]
        public void StartUpFindsTheStandInInTheDomainListAndTakesItsList()
        {
            var startup = api.Startup;

            Assert.Equal(0, startup.Code);
            Assert.Equal(api.Server.Url, Default.Domain);
            Assert.Equal(new[] { api.Server.Url }, startup.Data.DomainList);
            Assert.False(startup.Data.Version.NeedUpdate);
        }

        [Fact]
        public void TheStartUpAnswerShowsTheWebMessageBoxWithItsButtons()
        {
            WebMessageBox shown = null;
            var recipient = new object();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(recipient, MessengerToken.WebMessageBox, message => shown = (WebMessageBox)message);
            string domain = Default.Domain;
            try
            {
                Assert.Equal(0, WebService.Initiate().Code);
            }
            finally
            {
                Default.Domain = domain;
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(recipient);
            }
            Assert.Equal(2, shown.Buttons.Count);
            Assert.Equal(WebButtonType.JumpURL, shown.Buttons[0].ActionType);
            Assert.Equal(WebButtonType.Cancel, shown.Buttons[1].ActionType);
            Assert.StartsWith("https://", shown.Buttons[0].Url);
        }

        [Fact]
        public void AnOlderClientIsOfferedAnUpdatePackageThatPassesItsChecksum()
        {
            var settings = bramerio.Properties.Settings.Default;
            settings["MajorVersion"] = "6.8.0.0";
            string domain = Default.Domain;
            try
            {
                var version = WebService.Initiate().Data.Version;
                Assert.True(version.NeedUpdate);
                // the program makes this request once; made again, it leaves Domain at the first listed domain
                Default.Domain = domain;

                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
                bool done = false;
                FileHelper.AsyncHttpDownload(Default.Domain + version.DownloadUrl, file, null, (sender, e) => done = true);
                WebApiFixture.WaitFor(() => done);
                Assert.Equal(UrlHelper.GetSha1(version.DownloadUrl), Sha1Helper.FileSha1(file));
            }
            finally
            {
                settings["MajorVersion"] = "6.8.8.1";
            }
        }

        [Fact]
        public void PasswordLoginTakesTheRegisteredPasswordOnlyAndOpensAcceleration()
        {
            Assert.Equal(0, api.Register("13800000011", "secret1").Code);

            Assert.Equal(3002, WebService.PasswordLogin("13800000011", "secret2").Code);
            Assert.Equal(3001, WebService.PasswordLogin("13800000012", "secret1").Code);

            var login = WebService.PasswordLogin("13800000011", "secret1");
            Assert.Equal(0, login.Code);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(login.Data, MessengerToken.LoginSuccessfully);
            Assert.True(Application.IsLogin);
            Assert.Equal(ApplicationPageType.Acceleration, Application.WindowCurrentPage);
            Assert.Equal("13800000011", DDIC.Read<UserInfoModel>(EKey.Userinfo).Nickname);
            Assert.Equal(login.Data.Token, DDIC.Read<string>(EKey.AutoLoginToken));
        }

        [Fact]
        public void TheSavedTokenLogsInAgainAndAStaleOneGoesToTheLoginPage()
        {
            var registered = api.Register("13800000021", "secret1");
            DDIC.Write(EKey.IsAutoLogin, true);
            DDIC.Write(EKey.IsAgreeAgreement, true);
            var autoLogin = api.Get<AutoLoginViewModel>();

            Application.IsLogin = false;
            DDIC.Write(EKey.AutoLoginToken, registered.Data.Token);
            autoLogin.LoadedCommand.Execute(null);
            WebApiFixture.WaitFor(() => Application.IsLogin);
            Assert.Equal(10000 < DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid, true);

            Application.IsLogin = false;
            Application.WindowCurrentPage = ApplicationPageType.AutoLogin;
            DDIC.Write(EKey.AutoLoginToken, "stale");
            autoLogin.LoadedCommand.Execute(null);
            WebApiFixture.WaitFor(() => Application.WindowCurrentPage == ApplicationPageType.Login);
            Assert.False(Application.IsLogin);
        }

        [Fact]
        public void AQRCodeLogsInOnceThePhoneConfirmsIt()
        {
            api.Register("13800000031", "secret1");
            var qr = api.Get<QRCodeLoginViewModel>();
            qr.UpdateTokenCommand.Execute(null);
            WebApiFixture.WaitFor(() => !qr.IsExpire);

            Assert.Equal(3362, WebService.QRTokenLogin(qr.Token).Code);
            Assert.Contains("3002", Get($"{api.Server.Url}api/qr/confirm?token={qr.Token}&username=13800000031&password=wrong"));
            Assert.Contains("\"code\":0", Get($"{api.Server.Url}api/qr/confirm?token={qr.Token}&username=13800000031&password=secret1"));
            var login = WebService.QRTokenLogin(qr.Token);
            Assert.Equal(0, login.Code);
            Assert.Equal("13800000031", login.Data.UserInfo.Nickname);
            Assert.Equal(3361, WebService.QRTokenLogin(qr.Token).Code);
        }

        [Fact]
        public void RegistrationTakesOnlyTheCodeTheStandInMadeForEachRegisterType()
        {
            // Phone: code, check, register
            Assert.Equal(0, WebService.GetPhoneVerificationCode("+86", "13800000041", (int)RegisterType.Phone).Code);
            string code = api.CodeOf("13800000041");
            Assert.Equal(3021, WebService.CheckPhoneVerificationCode("+86", "13800000041", code == "111111" ? "222222" : "111111", 1).Code);
            var check = WebService.CheckPhoneVerificationCode("+86", "13800000041", code, 1);
            Assert.Equal(0, check.Code);
            Assert.Equal(0, WebService.PhoneRegister("+86", "13800000041", "secret1", check.Data.Id, "").Code);
            Assert.Equal(3022, WebService.PhoneRegister("+86", "13800000042", "secret1", check.Data.Id, "").Code);
            Assert.Equal(3011, WebService.GetPhoneVerificationCode("+86", "13800000041", 1).Code);

            // Email: RegisterViewModel logs in with the saved account
            Assert.Equal(0, WebService.PasswordLogin("13800000041", "secret1").Code);

            // BindPhone: the WeChat sign-in asks for a phone, then logs in once bound
            string page = Get(Default.Domain + "v5230v" + Uri.EscapeDataString(RSAService.RSAEncrypt("{\"Mac\":\"00-11-22-33-44-55\"}")));
            var wechat = PostHelper.ParseWebReturnValue<ResponseModel<LoginModel>>(page.Split('\'')[3]);
            Assert.Equal(3281, wechat.Code);
            int wxId = Newtonsoft.Json.Linq.JObject.Parse(RSAService.RSADecrypt(page.Split('\'')[3]))["data"].Value<int>("id");
            WebService.GetPhoneVerificationCode("+86", "13800000043", (int)RegisterType.BindPhone);
            var bindCheck = WebService.CheckPhoneVerificationCode("+86", "13800000043", api.CodeOf("13800000043"), 3);
            Assert.Equal(0, WebService.BindPhone("+86", "13800000043", wxId, bindCheck.Data.Id).Code);
            page = Get(Default.Domain + "v5230v" + Uri.EscapeDataString(RSAService.RSAEncrypt("{\"Mac\":\"00-11-22-33-44-55\"}")));
            Assert.Equal("13800000043", PostHelper.ParseWebReturnValue<ResponseModel<LoginModel>>(page.Split('\'')[3]).Data.UserInfo.Nickname);
        }

        [Fact]
        public void AForgottenPasswordIsResetWithTheCode()
        {
            api.Register("13800000051", "secret1");
            Assert.Equal(3012, WebService.GetPhoneVerificationCode("+86", "13800000052", (int)RegisterType.ForgetPassword).Code);
            WebService.GetPhoneVerificationCode("+86", "13800000051", (int)RegisterType.ForgetPassword);
            var check = WebService.CheckPhoneVerificationCode("+86", "13800000051", api.CodeOf("13800000051"), 4);
            Assert.Equal(0, WebService.WebForgetPassword("+86", "13800000051", "secret9", check.Data.Id).Code);

            Assert.Equal(3002, WebService.PasswordLogin("13800000051", "secret1").Code);
            Assert.Equal(0, WebService.PasswordLogin("13800000051", "secret9").Code);
        }

        [Fact]
        public void TheHeartbeatAndTheNoticesAnswerTheLoggedInUser()
        {
            var user = api.Register("13800000061", "secret1").Data;
            var heartbeat = WebService.Heartbeat(user.UserInfo.Uid, 1, user.Keys, 0, 0, null, null, null, null);
            Assert.Equal(0, heartbeat.Code);
            Assert.Equal(user.UserInfo.Uid, heartbeat.Data.UserInfo.Uid);
            Assert.False(string.IsNullOrEmpty(heartbeat.Data.HeartbeatAck));
            Assert.Equal(3122, WebService.Heartbeat(1, 1, user.Keys, 0, 0, null, null, null, null).Code);

            var news = WebService.WebNews();
            Assert.Equal(0, news.Code);
            Assert.NotEmpty(news.Data.NoticeList);
            Assert.NotEmpty(news.Data.QuestionList);
        }

        [Fact]
        public void AccelerationIsRefusedUnpaidAndStopsBackToUnstart()
        {
            var user = api.Register("13800000071", "secret1").Data;
            int uid = user.UserInfo.Uid;
            var start = WebService.StartSpeed(uid, -1, new { udps = new object[0], tcps = new object[0] }, 2, true, user.Keys, new object[0]);
            Assert.Equal(3144, start.Code);
            Assert.Equal(3201, WebService.GetFreeTime(uid).Code);
            Assert.False(IPLib.IPKernel.IsLoaded);

            api.Server.SetPaid(uid, true);
            start = WebService.StartSpeed(uid, -1, new { udps = new object[0], tcps = new object[0] }, 2, true, user.Keys, new object[0]);
            Assert.Equal(0, start.Code);
            var token = new IPLib.LineTunnleToken(IPLib.LineTunnelType.GAME, (uint)uid, (ushort)start.Data.GameTunnel.Limit, start.Data.GameTunnel.UdpPort, start.Data.GameTunnel.TcpPort,
                start.Data.GameTunnel.Entrance, start.Data.GameTunnel.Transfer, start.Data.GameTunnel.Export, start.Data.GameTunnel.Pid, start.Data.GameTunnel.Dev, start.Data.LostConfig.Game);
            Assert.Equal("127.0.0.1", token.Entrance.Dot);
            Assert.NotEmpty(start.Data.Rules.Games);

            DDIC.Write(EKey.Userinfo, user.UserInfo);
            var acceleration = api.Get<AccelerationViewModel>();
            acceleration.State = AccelerationState.Started;
            acceleration.AccelerationControlCommand.Execute(null);
            WebApiFixture.WaitFor(() => acceleration.State == AccelerationState.Unstart);
            Assert.False(IPLib.IPKernel.IsLoaded);
            WebApiFixture.WaitFor(() => api.Log.ToString().Contains("api/speed/stop -> 0"));
        }

        [Fact]
        public void LogoutStopsTheHeartbeatAndTheNextStartAsksForTheLoginAgain()
        {
            var login = api.Register("13800000081", "secret1");
            var messenger = GalaSoft.MvvmLight.Messaging.Messenger.Default;
            messenger.Send<object>(login.Data, MessengerToken.LoginSuccessfully);
            var main = api.Get<MainViewModel>();
            Assert.True(main.HeartbeatService.HeartbeatTimer.Enabled);

            // what MainViewModel's logout sends, then the login page that it opens
            messenger.Send<object>(null, MessengerToken.LogoutSuccessfully);
            messenger.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
            api.Get<LoginViewModel>().LoadedCommand.Execute(null);

            Assert.False(Application.IsLogin);
            Assert.Equal(ApplicationPageType.Login, Application.WindowCurrentPage);
            Assert.False(main.HeartbeatService.HeartbeatTimer.Enabled);
            Assert.Equal("", DDIC.Read<string>(EKey.AutoLoginToken));
        }

        [Fact]
        public void TheAutoStartSettingComesBackAtTheNextStart()
        {
            Application.IsAutoStart = false;
            // the main window saves its settings as it closes; the next start begins from the default, then loads them
            Application.UnloadedCommand.Execute(null);
            Application.IsAutoStart = true;
            Application.LoadedCommand.Execute(null);
            Assert.False(Application.IsAutoStart);

            Application.IsAutoStart = true;
            Application.UnloadedCommand.Execute(null);
        }

        [Fact]
        public void ImportedAppsShowOnThePatternPageAndItsDeleteRemovesThem()
        {
            var apps = api.Get<PatternViewModel>().App;
            var import = api.Get<ImportApplicationsViewModel>();
            DDIC.Write(EKey.Processes, new AppItemModel[0]);
            apps.LoadedCommand.Execute(null);
            Assert.True(apps.IsEmpty);

            var game = new AppItemModel { Name = "game.exe", Path = @"C:\Games\game.exe" };
            import.Items.Add(new ImportApplicationsItemViewModel { Name = game.Name, Data = game, IsChecked = true, Type = AppItemType.Normal });
            import.ImportCommand.Execute(null);
            Assert.Equal(new[] { "game.exe" }, apps.Items.Select(i => i.Name));
            Assert.False(apps.IsEmpty);

            // the pattern page's delete button passes the app's name
            apps.DeleteCommand.Execute("game.exe");
            Assert.True(apps.IsEmpty);
            Assert.Empty(DDIC.Read<AppItemModel[]>(EKey.Processes));
        }

        [Fact]
        public void TheInvitationPageShowsTheInvitationTextOfItsUser()
        {
            var user = api.Register("13800000091", "secret1").Data.UserInfo;
            DDIC.Write(EKey.Userinfo, user);

            // the address that InvitationWindow opens
            string page = Get(Default.Domain + Default.InvitationPageUrl + CommandManager.AutoLoginPostfix());

            Assert.Contains("13800000091", page);
            // what App.OnStartup takes back from the clipboard: 888 and an 8-character code
            Assert.Matches("value=\"888\\w{8}\"", page);
        }

        [Fact]
        public async Task ThePlaceOfOwnershipWindowShowsWhatTheCheckPrints()
        {
            var placeOfOwnership = new PlaceOfOwnershipViewModel();
            placeOfOwnership.LoadedCommand.Execute(null);
            WebApiFixture.WaitFor(() => !placeOfOwnership.IsBusy);
            Assert.Contains(Environment.MachineName, placeOfOwnership.Text);

            // a check that fills its error output still ends and hands back what it printed
            var check = Task.Run(() => IPLib.CommandHelper.Command("sh", "-c \"head -c 200000 /dev/zero >&2; echo done\""));
            Assert.Same(check, await Task.WhenAny(check, Task.Delay(20000)));
            Assert.Equal("done", await check);
        }
    }
}
