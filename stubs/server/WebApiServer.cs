// Stand-in for the accelerator's web API, the sign-in and account service behind the client's WebService and
// PostHelper. The real service can't be had. This one listens on this machine, reads the client's requests
// ("mipcorp" = RSA-encrypted JSON, with the client's own RSAService and key pair) on the paths of WebServiceApi,
// and answers in the same encrypted JSON with the shapes of the client's models. Accounts live in memory: a phone
// registered with a verification code logs in with its password; each code is made per request and printed to
// the log, and only that code passes; a login hands out a token that logs in again. Lines, rules, entrances,
// ports, tunnels, notices and the update package come from data.json beside it. Paying is billing and is not
// rebuilt: starting the acceleration answers unpaid (3144) and no free time is granted; only the program that
// hosts the server may mark an account paid (SetPaid), as a test does. The WeChat sign-in page is a plain stand-in too: one
// button that hands the client the answer a WeChat sign-in would give for this machine. The invitation page shows the
// invitation text of the user that the client names. A web message box in data.json goes with the start-up answer, and
// its debug switch with the heartbeat and the acceleration's start. A QR token lasts two minutes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using bramerio;

namespace WebApi
{
    public class WebApiServer
    {
        private class Account
        {
            public int Uid;
            public string DialingCode;
            public string Phone;
            public string Password;
            public string Token;
            public int WxId;
            public bool Paid;
            public DateTime Created = DateTime.Now;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private readonly object lockHelper = new object();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        private readonly Dictionary<int, string> smsIds = new Dictionary<int, string>();
        private readonly Dictionary<string, (int Uid, DateTime Made)> qrTokens = new Dictionary<string, (int Uid, DateTime Made)>();
        private readonly Random random = new Random();
        private readonly byte[] updatePackage;
        private readonly string updatePath;
        private int nextSmsId = 1;

        /// <summary>Where codes and requests are printed.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>The address the client takes as its domain, such as http://127.0.0.1:8088/.</summary>
        public string Url { get; }

        public WebApiServer(int port, string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            updatePackage = Package((JObject)data["version"]["update_files"]);
            using (var sha1 = SHA1.Create())
            {
                updatePath = "update/" + string.Concat(sha1.ComputeHash(updatePackage).Select(b => b.ToString("x2"))) + ".zip";
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                    catch
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        /// <summary>Billing's answer for an account: paid or not.</summary>
        public void SetPaid(int uid, bool paid)
        {
            lock (lockHelper) { accounts.Single(a => a.Uid == uid).Paid = paid; }
        }

        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            string body;
            string type = "text/plain; charset=utf-8";
            try
            {
                if (context.Request.HttpMethod == "GET" && path == "test.html")
                {
                    body = "ok";
                }
                else if (context.Request.HttpMethod == "GET" && path == updatePath)
                {
                    context.Response.ContentType = "application/zip";
                    context.Response.OutputStream.Write(updatePackage, 0, updatePackage.Length);
                    context.Response.Close();
                    return;
                }
                else if (context.Request.HttpMethod == "GET" && path.StartsWith("v5230v"))
                {
                    string raw = context.Request.RawUrl;
                    body = WechatPage(HttpUtility.UrlDecode(raw.Substring(raw.IndexOf("v5230v") + 6)));
                    type = "text/html; charset=utf-8";
                }
                else if (context.Request.HttpMethod == "GET" && path == "invitation")
                {
                    body = InvitationPage(context.Request.QueryString["_auto"]);
                    type = "text/html; charset=utf-8";
                }
                else if (context.Request.HttpMethod == "GET" && path == "api/qr/confirm")
                {
                    var query = context.Request.QueryString;
                    body = ConfirmQRCode(query["token"], query["username"], query["password"]).ToString(Formatting.None);
                }
                else
                {
                    string form = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    var request = JObject.Parse(RSAService.RSADecrypt(HttpUtility.ParseQueryString(form)["mipcorp"]));
                    JObject answer;
                    lock (lockHelper)
                    {
                        answer = Answer(path, request);
                    }
                    Log.WriteLine($"{path} -> {answer["code"]}");
                    body = RSAService.RSAEncrypt(answer.ToString(Formatting.None));
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine($"{path}: {ex.Message}");
                context.Response.StatusCode = 400;
                body = ex.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Answer(string path, JObject request)
        {
            switch (path)
            {
                case "api/startup":
                    {
                        bool needUpdate = (string)request["version"] != (string)data["version"]["latest"];
                        var answer = Ok(new JObject
                        {
                            ["version"] = new JObject { ["need_update"] = needUpdate, ["download_url"] = needUpdate ? updatePath : "" },
                            ["api_domain_list"] = new JArray(Url)
                        });
                        if (data["web_message_box"] != null)
                            answer["WebMessageBox"] = new JObject { ["notice"] = data["web_message_box"] };
                        return answer;
                    }
                case "api/user/login":
                    {
                        var account = accounts.FirstOrDefault(a => a.Phone == (string)request["username"]);
                        if (account == null)
                            return Fail(3001, "账号不存在，请先注册");
                        if (account.Password == null || account.Password != (string)request["password"])
                            return Fail(3002, "密码错误");
                        return Login(account);
                    }
                case "api/user/token_login":
                    {
                        var account = accounts.FirstOrDefault(a => a.Token != null && a.Token == (string)request["token"]);
                        return account == null ? Fail(3005, "登录已失效，请重新登录") : Login(account);
                    }
                case "api/user/qr_login":
                    {
                        string token = (string)request["token"];
                        DropExpiredQRTokens();
                        if (token == null || !qrTokens.ContainsKey(token))
                            return Fail(3361, "二维码已过期");
                        if (qrTokens[token].Uid == 0)
                            return Fail(3362, "等待扫码");
                        var account = accounts.Single(a => a.Uid == qrTokens[token].Uid);
                        qrTokens.Remove(token);
                        return Login(account);
                    }
                case "api/timestamp":
                    if ((int)request["operation"] == 1)
                    {
                        string token = Guid.NewGuid().ToString("N");
                        DropExpiredQRTokens();
                        qrTokens[token] = (0, DateTime.Now);
                        return Ok(new JObject { ["qr_token"] = token });
                    }
                    return Ok(new JObject { ["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                case "api/sms/send":
                    {
                        int codeType = (int)request["code_type"];
                        var account = Find(request);
                        if (codeType == 1 && account != null)
                            return Fail(3011, "手机号已注册");
                        if (codeType == 4 && account == null)
                            return Fail(3012, "手机号未注册");
                        string code = random.Next(100000, 1000000).ToString();
                        codes[CodeKey(request, codeType)] = code;
                        Log.WriteLine($"验证码 {request["dialing_code"]} {request["phone"]} ({codeType}): {code}");
                        return Ok(new JObject { ["need_password"] = codeType == 3 && account == null });
                    }
                case "api/sms/check":
                    {
                        string key = CodeKey(request, (int)request["code_type"]);
                        if (!codes.TryGetValue(key, out var code) || code != (string)request["code"])
                            return Fail(3021, "验证码错误");
                        codes.Remove(key);
                        smsIds[nextSmsId] = key;
                        return Ok(new JObject { ["sms_id"] = nextSmsId++ });
                    }
                case "api/user/register":
                    {
                        if (!Verified(request, 1))
                            return Fail(3022, "请先验证手机号");
                        if (Find(request) != null)
                            return Fail(3011, "手机号已注册");
                        var account = new Account
                        {
                            Uid = 10001 + accounts.Count,
                            DialingCode = (string)request["dialing_code"],
                            Phone = (string)request["phone"],
                            Password = (string)request["password"]
                        };
                        accounts.Add(account);
                        return Login(account);
                    }
                case "api/user/bind_phone":
                    {
                        if (!Verified(request, 3))
                            return Fail(3022, "请先验证手机号");
                        var account = Find(request);
                        if (account == null)
                        {
                            account = new Account { Uid = 10001 + accounts.Count, DialingCode = (string)request["dialing_code"], Phone = (string)request["phone"] };
                            accounts.Add(account);
                        }
                        account.WxId = (int)request["wx_id"];
                        return Login(account);
                    }
                case "api/user/reset_password":
                    {
                        if (!Verified(request, 4))
                            return Fail(3022, "请先验证手机号");
                        Find(request).Password = (string)request["password"];
                        return Ok(null);
                    }
                case "api/user/free_time":
                    return Fail(3201, "暂无可领取的免费时长");
                case "api/speed/start":
                    {
                        var account = ByUid(request);
                        if (account == null || !account.Paid)
                            return Fail(3144, "会员已到期，请充值后继续使用");
                        var speed = (JObject)data["speed"].DeepClone();
                        speed["group_info"] = data["group_info"];
                        speed["entrance_info"] = data["entrance_info"];
                        speed["proxy_rule"] = data["proxy_rule"];
                        speed["key_group_info"] = Key(data["group_info"]);
                        speed["key_entrance_info"] = Key(data["entrance_info"]);
                        speed["key_proxy_rule"] = Key(data["proxy_rule"]);
                        speed["switch_list"]["is_debug"] = data["is_debug"];
                        return Ok(speed);
                    }
                case "api/speed/stop":
                    return Ok(null);
                case "api/user/logout":
                    {
                        var account = ByUid(request);
                        if (account != null)
                            account.Token = null;
                        return Ok(null);
                    }
                case "api/heartbeat":
                    {
                        var account = ByUid(request);
                        if (account == null)
                            return Fail(3122, "账号不存在");
                        var info = UserInfo(account);
                        return Ok(new JObject
                        {
                            ["user_info"] = info,
                            ["key_user_info"] = Key(info),
                            ["heart_beat_ack"] = Guid.NewGuid().ToString("N"),
                            ["is_debug"] = data["is_debug"]
                        });
                    }
                case "api/news":
                    return Ok(data["news"]);
                case "api/log/error":
                    Log.WriteLine($"{path}: {request.ToString(Formatting.None).Length} chars");
                    return Ok(null);
                case "api/log/debug":
                    Log.WriteLine($"{path}: uid {request["uid"]}, {request["dns"]?.Count() ?? 0} DNS, {request["request_ip"]?.Count() ?? 0} request, {request["response_ip"]?.Count() ?? 0} response entries");
                    return Ok(null);
                default:
                    return Fail(404, "未知接口");
            }
        }

        /// <summary>The phone app confirms a QR code for an account.</summary>
        private JObject ConfirmQRCode(string token, string username, string password)
        {
            lock (lockHelper)
            {
                var account = accounts.FirstOrDefault(a => a.Phone == username && a.Password != null && a.Password == password);
                DropExpiredQRTokens();
                if (token == null || !qrTokens.ContainsKey(token))
                    return Fail(3361, "二维码已过期");
                if (account == null)
                    return Fail(3002, "账号或密码错误");
                qrTokens[token] = (account.Uid, qrTokens[token].Made);
                return Ok(null);
            }
        }

        /// <summary>The page of the WeChat sign-in: its button hands back the answer for this machine's WeChat user.</summary>
        private string WechatPage(string payload)
        {
            var request = JObject.Parse(RSAService.RSADecrypt(payload));
            int wxId = (int)(BitConverter.ToUInt32(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes((string)request["Mac"] ?? "")), 0) & 0x7fffffff);
            JObject answer;
            lock (lockHelper)
            {
                var account = accounts.FirstOrDefault(a => a.WxId == wxId);
                answer = account != null ? Login(account) : new JObject { ["code"] = 3281, ["msg"] = "请绑定手机号", ["data"] = new JObject { ["id"] = wxId } };
            }
            string encrypted = RSAService.RSAEncrypt(answer.ToString(Formatting.None));
            return "<html><head><meta charset=\"utf-8\"></head><body><p>微信登录（本机的替身）</p>"
                + "<button onclick=\"window.external.InvokeFromJavascript('WechatLogin', '" + encrypted + "')\">授权登录</button></body></html>";
        }

        /// <summary>A QR token lasts two minutes from when it was made; a used one is dropped when it logs in.</summary>
        private void DropExpiredQRTokens()
        {
            foreach (var token in qrTokens.Where(q => DateTime.Now - q.Value.Made > TimeSpan.FromMinutes(2)).Select(q => q.Key).ToList())
                qrTokens.Remove(token);
        }

        /// <summary>
        /// The invitation page of the user that _auto names (the client's RSA-encrypted uid): the text that user shares,
        /// 888 and the user's invitation code, which App.OnStartup reads back from the clipboard.
        /// </summary>
        private string InvitationPage(string auto)
        {
            int uid = (int)JObject.Parse(RSAService.RSADecrypt(auto))["uid"];
            Account account;
            lock (lockHelper) { account = accounts.FirstOrDefault(a => a.Uid == uid); }
            string text = account == null ? "<p>找不到邀请人，请登录后再打开邀请页面</p>"
                : $"<p>{account.Phone} 的邀请码，复制后发给好友：</p><input readonly value=\"888{account.Uid:D8}\" />";
            return "<html><head><meta charset=\"utf-8\"></head><body><p>邀请好友</p>" + text + "</body></html>";
        }

        private JObject Login(Account account)
        {
            account.Token = Guid.NewGuid().ToString("N");
            var info = UserInfo(account);
            return Ok(new JObject
            {
                ["heart_beat_ack"] = Guid.NewGuid().ToString("N"),
                ["switch_list"] = new JObject { ["invite_open"] = data["invite_open"] },
                ["user_info"] = info,
                ["group_info"] = data["group_info"],
                ["entrance_info"] = data["entrance_info"],
                ["ports"] = data["ports"],
                ["proxy_rule"] = data["proxy_rule"],
                ["load_info"] = data["load_info"],
                ["cache_keys"] = new JObject
                {
                    ["user_info"] = Key(info),
                    ["proxy_rule"] = Key(data["proxy_rule"]),
                    ["group_info"] = Key(data["group_info"]),
                    ["entrance_info"] = Key(data["entrance_info"])
                },
                ["token"] = account.Token
            });
        }

        private JObject UserInfo(Account account)
        {
            return new JObject
            {
                ["uid"] = account.Uid,
                ["nickname"] = account.Phone,
                ["product_name"] = (string)data["product_name"],
                ["expire_date"] = (account.Paid ? DateTime.Now.AddDays(30) : account.Created).ToString("yyyy-MM-dd HH:mm:ss"),
                ["is_expire"] = !account.Paid,
                ["free_trial"] = false,
                ["free_time"] = 0
            };
        }

        private Account Find(JObject request)
        {
            return accounts.FirstOrDefault(a => a.DialingCode == (string)request["dialing_code"] && a.Phone == (string)request["phone"]);
        }

        private Account ByUid(JObject request)
        {
            return accounts.FirstOrDefault(a => a.Uid == (int)request["uid"]);
        }

        private static string CodeKey(JObject request, int codeType)
        {
            return $"{codeType}|{request["dialing_code"]}|{request["phone"]}";
        }

        /// <summary>The sms id of a checked code, for this phone and use; it is used once.</summary>
        private bool Verified(JObject request, int codeType)
        {
            int id = (int?)request["id"] ?? 0;
            if (!smsIds.TryGetValue(id, out var key) || key != CodeKey(request, codeType))
                return false;
            smsIds.Remove(id);
            return true;
        }

        private static string Key(JToken value)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value.ToString(Formatting.None))).Select(b => b.ToString("x2")));
            }
        }

        private static JObject Ok(JToken data)
        {
            return new JObject { ["code"] = 0, ["msg"] = "ok", ["data"] = data };
        }

        private static JObject Fail(int code, string msg)
        {
            return new JObject { ["code"] = code, ["msg"] = msg, ["data"] = null };
        }

        private static byte[] Package(JObject files)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(file.Key).Open()))
                        {
                            writer.Write((string)file.Value);
                        }
                    }
                }
                return memory.ToArray();
            }
        }
    }
}
