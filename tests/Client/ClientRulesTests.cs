using System;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Xunit;

namespace bramerio.Tests.Client
{
    [Collection("client")]
    public class ClientRulesTests
    {
        [Fact]
        public void InputIsCheckedBeforeAnyRequest()
        {
            Assert.True(SecurityManager.LeaglPhone("13800138000"));
            Assert.False(SecurityManager.LeaglPhone("1380013800a"));
            Assert.False(SecurityManager.LeaglPhone("12345"));
            Assert.False(SecurityManager.LeaglPhone(null));

            Assert.True(SecurityManager.LegalEmail("user@mail.example"));
            Assert.False(SecurityManager.LegalEmail("user@mail"));
            Assert.False(SecurityManager.LegalEmail("us er@mail.example"));

            Assert.True(SecurityManager.LegalPassword("abc123"));
            Assert.False(SecurityManager.LegalPassword("abc12"));
            Assert.False(SecurityManager.LegalPassword("abc 123"));
            Assert.False(SecurityManager.LegalPassword(""));

            Assert.True(SecurityManager.LegalVerificationCode("123456"));
            Assert.False(SecurityManager.LegalVerificationCode("12a456"));
            Assert.False(SecurityManager.LegalVerificationCode("123"));

            Assert.True(SecurityManager.LeaglNumber("0123"));
            Assert.False(SecurityManager.LeaglNumber(" "));
        }

        [Fact]
        public void SavedSettingsComeBackFromTheRegistryEncrypted()
        {
            DDIC.Write(EKey.Username, "13800138000");
            DDIC.Write(EKey.Domains, new[] { "http://127.0.0.1:8088/" });
            DDIC.SaveToLocal(new[] { EKey.Username, EKey.Domains });

            string stored = RegistryHelper.Read("Username", Default.Major, Default.Minor, Default.Section);
            Assert.DoesNotContain("13800138000", stored);

            DDIC.Write(EKey.Username, "changed");
            DDIC.Write(EKey.Domains, new string[0]);
            DDIC.LoadFromLocal(new[] { EKey.Username, EKey.Domains });

            Assert.Equal("13800138000", DDIC.Read<string>(EKey.Username));
            Assert.Equal(new[] { "http://127.0.0.1:8088/" }, DDIC.Read<string[]>(EKey.Domains));
            Assert.Equal(CloseWindowType.HideToTray, DDIC.Read<CloseWindowType>(EKey.CloseWindowOperation));
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey($@"Software\{Default.Major}\{Default.Minor}\{Default.Section}", true))
            {
                key.DeleteValue("Username");
                key.DeleteValue("Domains");
            }
        }

        [Fact]
        public void AnAnswerIsDecryptedParsedAndItsNoticeShown()
        {
            var json = JsonConvert.SerializeObject(new
            {
                code = 0,
                msg = "ok",
                data = new { user_info = new { uid = 7, nickname = "u7" }, token = "t" },
                WebMessageBox = new { notice = new { title = "公告", content = "内容", button_list = new[] { new { text = "确定", action_code = 6 } } } }
            });
            object shown = null;
            var recipient = new object();
            Messenger.Default.Register<object>(recipient, MessengerToken.WebMessageBox, message => shown = message);
            try
            {
                var answer = PostHelper.ParseWebReturnValue<ResponseModel<LoginModel>>(RSAService.RSAEncrypt(json));
                Assert.Equal(7, answer.Data.UserInfo.Uid);
                Assert.Equal("t", answer.Data.Token);
                Assert.Equal("公告", ((WebMessageBox)shown).Title);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            Assert.Equal("RSA解密异常", Assert.Throws<Exception>(() => PostHelper.ParseWebReturnValue<ResponseModel<object>>("bm90IGVuY3J5cHRlZA==")).Message);
            Assert.Equal("服务器返回无效的值", Assert.Throws<Exception>(() => PostHelper.ParseWebReturnValue<ResponseModel<object>>(" ")).Message);
            Assert.Equal("服务器返回无效的值", Assert.Throws<Exception>(() => PostHelper.ParseWebReturnValue<ResponseModel<object>>(RSAService.RSAEncrypt("<html>"))).Message);
        }
    }
}
