/*
 * Wraps each client-to-server call as a static method that builds an anonymous object, serializes
 * it to JSON with Json.NET, and posts it through PostHelper.Post to an address from
 * WebServiceApi.Url, returning the deserialized ResponseModel of the matching type. Most bodies
 * attach the Mac value, a numeric os code and the client version, all read from SystemParamHelper
 * on every call. Initiate is the one method that chooses which entry of Default.Domains becomes
 * the shared Default.Domain, trying them in order. No other method catches, so any exception from
 * serializing or posting reaches the caller. WMMessageUtil only collects window message and
 * show-state constants.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using IPLib;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace bramerio
{
    public class WebService
    {
        /// <summary>
        /// Tries each domain in array order and returns the first response that posts without
        /// throwing; a failed domain is logged and the next one is tried. Example with three
        /// domains: if the first throws and the second succeeds, Default.Domain is left at the
        /// second and that response is returned. If every domain throws, the last exception is
        /// rethrown.
        /// </summary>
        public static ResponseModel<StartupModel> Initiate()
        {
            for (int i = 0; i < Default.Domains.Length; i++)
            {
                try
                {
                    // Assigned before the request is built, so Default.Domain holds the domain
                    // being tried; after a success it keeps this value until something else
                    // assigns it.
                    Default.Domain = Default.Domains[i];

                    var url = WebServiceApi.Url.ApiUrl;
                    // Startup sends only the os code and client version; the cast to int makes os
                    // serialize as a number.
                    var data = new
                    {
                        os = (int)WebServiceApi.Os.Windows,
                        version = SystemParamHelper.ClientVersion
                    };

                    return PostHelper.Post<ResponseModel<StartupModel>>(url, JsonConvert.SerializeObject(data));
                }
                catch (Exception e)
                {
                    LOG.ERROR(e.ToString());
                    // Only the last domain's failure escapes; earlier failures are logged and
                    // swallowed so the loop moves on.
                    if (i + 1 == Default.Domains.Length)
                    {
                        throw e;
                    }
                }
            }
            // Reached only when Default.Domains is empty, because on a nonempty array the last
            // iteration either returns or rethrows.
            throw new Exception("启动请求");
        }

        // 用户密码登录
        public static ResponseModel<LoginModel> PasswordLogin(string username, string password)
        {
            var url = WebServiceApi.Url.WebLoginUrl;
            // Besides the credentials, the body carries mac, os, source and version, the same
            // device fields that TokenLogin and QRTokenLogin send.
            var data = new
            {
                username = username,
                password = password,
                os = (int)WebServiceApi.Os.Windows,
                source = WebServiceApi.Source.Pc,
                mac = SystemParamHelper.Mac,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<LoginModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 加速
        public static ResponseModel<StartSpeedModel> StartSpeed(int uid, int pid, object delay, int mode, bool auto, 
            KeysModel keys, object[] apps)
        {
            var url = WebServiceApi.Url.WebStartSpeedUrl;
            // The three KeysModel values go out as current_path_info, entrance_info and
            // rules_info, and apps is sent under data. delay is typed object, so whatever the
            // caller passes is serialized unchanged. keys is dereferenced here, so a null keys
            // throws before any request is made.
            var data = new
            {
                uid = uid,
                mac = SystemParamHelper.Mac,
                pid = pid,
                os = (int)WebServiceApi.Os.Windows,
                delay = delay,
                mode = mode,
                auto = auto,
                version = SystemParamHelper.ClientVersion,
                current_path_info = keys.PathInfo,
                entrance_info = keys.EntranceInfo,
                rules_info = keys.RulesInfo,
                data = apps
            };

            return PostHelper.Post<ResponseModel<StartSpeedModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 停止加速
        public static ResponseModel<object> StopSpeed(int uid)
        {
            // The body matches WebUserLogout's field for field; only the target URL differs
            // between the two calls.
            var url = WebServiceApi.Url.WebStopSpeedUrl;
            var data = new
            {
                uid = uid,
                mac = SystemParamHelper.Mac,
                os = (int)WebServiceApi.Os.Windows
            };

            return PostHelper.Post<ResponseModel<object>>(url, JsonConvert.SerializeObject(data));
        }

        // 注销登录
        public static ResponseModel<object> WebUserLogout(int uid)
        {
            var url = WebServiceApi.Url.WebUserLogoutUrl;
            var data = new
            {
                uid = uid,
                mac = SystemParamHelper.Mac,
                os = (int)WebServiceApi.Os.Windows
            };

            return PostHelper.Post<ResponseModel<object>>(url, JsonConvert.SerializeObject(data));
        }

        // 心跳
        public static ResponseModel<HeartbeatModel> Heartbeat(int uid, int status, KeysModel keys, int pid, int game_pid, object movies_udp_delay, object game_udp_delay, object movies_tcp_delay, object game_tcp_delay)
        {
            var url = WebServiceApi.Url.WebHeartbeatUrl;
            // ack is read from DDIC under EKey.Ack each time a heartbeat is built, so every beat
            // reports the currently stored value. goto_error_type and goto_num are always sent as
            // 0, and the four object-typed delay arguments pass through unchanged.
            var data = new
            {
                uid = uid,
                pid=pid,
                game_pid=game_pid,
                mac = SystemParamHelper.Mac,
                status = status,
                os = (int)WebServiceApi.Os.Windows,
                user_info = keys.UserInfo,
                ack = DDIC.Read<string>(EKey.Ack),
                goto_error_type = 0,
                goto_num = 0,
                movies_udp_delay = movies_udp_delay,
                game_udp_delay = game_udp_delay,
                movies_tcp_delay = movies_tcp_delay,
                game_tcp_delay = game_tcp_delay
            };

            return PostHelper.Post<ResponseModel<HeartbeatModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 获取手机验证码
        public static ResponseModel<PhonecodeModel> GetPhoneVerificationCode(string dialingCode, string phone, int codeType = 1)
        {
            // codeType defaults to 1 here and in CheckPhoneVerificationCode, and is sent as
            // code_type.
            var url = WebServiceApi.Url.WebGetVerificationCodeUrl;
            var data = new
            {
                dialing_code = dialingCode,
                phone = phone,
                mac = SystemParamHelper.Mac,
                os = (int)WebServiceApi.Os.Windows,
                code_type = codeType
            };

            return PostHelper.Post<ResponseModel<PhonecodeModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 检查手机验证码
        public static ResponseModel<CheckPhoneVerificationCodeModel> CheckPhoneVerificationCode(string dialingCode, string phone, string verificationCode, int codeType = 1)
        {
            var url = WebServiceApi.Url.WebCheckVerificationCodeUrl;
            // The entered code goes out under the key code, alongside dialing_code, phone and
            // code_type.
            var data = new
            {
                dialing_code = dialingCode,
                phone = phone,
                code = verificationCode,
                mac = SystemParamHelper.Mac,
                os = (int)WebServiceApi.Os.Windows,
                code_type = codeType
            };

            return PostHelper.Post<ResponseModel<CheckPhoneVerificationCodeModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 手机注册
        public static ResponseModel<LoginModel> PhoneRegister(string dialingCode, string phone, string password, int smsId, string invite_code)
        {
            var url = WebServiceApi.Url.WebPhoneRegisterUrl;
            // smsId is sent under the key id; the reply deserializes into LoginModel, the same
            // type the login calls return.
            var data = new
            {
                dialing_code = dialingCode,
                phone = phone,
                password = password,
                id = smsId,
                mac = SystemParamHelper.Mac,
                source = (int)WebServiceApi.Source.Pc,
                os = (int)WebServiceApi.Os.Windows,
                version = SystemParamHelper.ClientVersion,
                invite_code=invite_code
            };

            return PostHelper.Post<ResponseModel<LoginModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 微信绑定手机
        public static ResponseModel<LoginModel> BindPhone(string dialingCode, string phone, int wxID, int smsId)
        {
            var url = WebServiceApi.Url.WebBindPhoneUrl;
            // wxID goes out as wx_id and smsId as id; the reply is a LoginModel like the login
            // calls.
            var data = new
            {
                dialing_code = dialingCode,
                phone = phone,
                wx_id = wxID,
                id = smsId,
                mac = SystemParamHelper.Mac,
                source = (int)WebServiceApi.Source.Pc,
                os = (int)WebServiceApi.Os.Windows,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<LoginModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 独立页面的token登录
        public static ResponseModel<LoginModel> TokenLogin(string token)
        {
            var url = WebServiceApi.Url.WebTokenLoginUrl;
            // TokenLogin and QRTokenLogin send identical bodies; only the URL tells them apart.
            var data = new
            {
                token = token,
                os = (int)WebServiceApi.Os.Windows,
                mac = SystemParamHelper.Mac,
                source = WebServiceApi.Source.Pc,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<LoginModel>>(url, JsonConvert.SerializeObject(data));
        }
        //qrcode token登录
        public static ResponseModel<LoginModel> QRTokenLogin(string token)
        {
            var url = WebServiceApi.Url.WebQRTokenLoginUrl;
            var data = new
            {
                token = token,
                os = (int)WebServiceApi.Os.Windows,
                mac = SystemParamHelper.Mac,
                source = WebServiceApi.Source.Pc,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<LoginModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 重设密码
        public static ResponseModel<object> WebForgetPassword(string dialingCode, string phone, string password, int smsId)
        {
            var url = WebServiceApi.Url.WebForgetPasswordUrl;
            // Unlike registration, this body carries no mac or version, only the phone identity,
            // the new password, smsId as id, and os.
            var data = new
            {
                dialing_code = dialingCode,
                phone = phone,
                password = password,
                id = smsId,
                os = (int)WebServiceApi.Os.Windows,
            };

            return PostHelper.Post<ResponseModel<object>>(url, JsonConvert.SerializeObject(data));
        }

        // 获取新闻
        public static ResponseModel<NewsModel> WebNews()
        {
            var url = WebServiceApi.Url.WebNewsUrl;
            // News is requested with only version and os, without any user or device fields.
            var data = new
            {
                version = SystemParamHelper.ClientVersion,
                os = (int)WebServiceApi.Os.Windows
            };

            return PostHelper.Post<ResponseModel<NewsModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 客户端日志错误上传
        public static void ErrorLog(string content)
        {
            var url = WebServiceApi.Url.WebErrorLogUrl;
            var data = new
            {
                version = SystemParamHelper.ClientVersion,
                mac = SystemParamHelper.Mac,
                content = content,
            };

            // The response is deserialized but discarded, so callers get no result; an exception
            // from the post still propagates.
            PostHelper.Post<ResponseModel<object>>(url, JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Uploads DNS and IP diagnostic arrays for a user and, like ErrorLog, ignores the reply.
        /// </summary>
        public static void Debugupload(int uid, DnsItemModel[] dns, IPItemModel[] request_ip, IPItemModel[] response_ip)
        {
            var url = WebServiceApi.Url.WebError2LogUrl;
            // The three arrays are serialized as nested JSON arrays under dns, request_ip and
            // response_ip.
            var data = new
            {
                uid = uid,
                os = (int)WebServiceApi.Os.Windows,
                mac = SystemParamHelper.Mac,
                version = SystemParamHelper.ClientVersion,
                dns = dns,
                request_ip = request_ip,
                response_ip = response_ip
            };

            PostHelper.Post<ResponseModel<object>>(url, JsonConvert.SerializeObject(data));
        }

        // 获取免费时间
        public static ResponseModel<FreeTimeModel> GetFreeTime(int uid)
        {
            // Sends uid with the usual device fields; the reply is read as a FreeTimeModel.
            var url = WebServiceApi.Url.WebGetFreeTimeUrl;
            var data = new
            {
                uid = uid,
                os = (int)WebServiceApi.Os.Windows,
                mac = SystemParamHelper.Mac,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<FreeTimeModel>>(url, JsonConvert.SerializeObject(data));
        }

        // 获取时间戳
        public static ResponseModel<TimestampModel> GetTimestamp()
        {
            var url = WebServiceApi.Url.WebTimestampUrl;
            // operation comes from WebServiceApi.Operation.GetTimetamp cast to int, so it is
            // written as a number.
            var data = new
            {
                operation = (int)WebServiceApi.Operation.GetTimetamp,
                mac = SystemParamHelper.Mac,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<TimestampModel>>(url, JsonConvert.SerializeObject(data));
        }

        //获取扫码登录的token
        public static ResponseModel<QRCodeTokenModel> GetQRToken()
        {
            // Posts to the same WebTimestampUrl as GetTimestamp with the same body fields, but
            // sends operation as the literal 1 and reads the reply as QRCodeTokenModel.
            var url = WebServiceApi.Url.WebTimestampUrl;
            var data = new
            {
                operation = 1,
                mac = SystemParamHelper.Mac,
                version = SystemParamHelper.ClientVersion
            };

            return PostHelper.Post<ResponseModel<QRCodeTokenModel>>(url, JsonConvert.SerializeObject(data));
        }

    }

    /// <summary>
    /// 消息机制工具类、常量
    /// </summary>
    public class WMMessageUtil
    {
        /// <summary>
        /// 系统消息
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// 最小化消息
        /// </summary>
        public const int SC_MINIMIZE = 0xF020;

        /// <summary>
        /// 还原消息
        /// </summary>
        public const int SC_RESTORE = 0xF120;

        /// <summary>
        /// 关闭消息
        /// </summary>
        public const int SC_CLOSE = 0xF060;

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public const int SW_HIDE = 0;

        /// <summary>
        /// 标准窗口
        /// </summary>
        public const int SW_NORMAL = 1;

        /// <summary>
        /// 最大化窗口
        /// </summary>
        public const int SW_MAXIMIZE = 3;

        /// <summary>
        /// 显示窗口但不激活
        /// </summary>
        public const int SW_SHOWNOACTIVATE = 4;

        /// <summary>
        /// 显示窗口
        /// </summary>
        public const int SW_SHOW = 5;

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public const int SW_MINIMIZE = 6;

        /// <summary>
        /// 恢复最小化窗口
        /// </summary>
        public const int SW_RESTORE = 9;

        /// <summary>
        /// 默认窗口
        /// </summary>
        public const int SW_SHOWDEFAULT = 10;

    }
}
