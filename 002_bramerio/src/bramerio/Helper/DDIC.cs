/*
 * Keeps an in-process, thread-safe store of values keyed by EKey, with each value held as its
 * Newtonsoft.Json text. Write serializes a value and upserts it. Read deserializes to the
 * requested type and falls back to the key's declared default when the key is absent or anything
 * throws. SaveToLocal and LoadFromLocal copy chosen keys' stored strings out through RSAService
 * and RegistryHelper, and back in through the same two classes, at the location named by
 * Default.Major, Minor and Section. LoadFromLocal must run before Read for persisted values to
 * show up, and EKey.NeedSaveLocalKeys lists the keys meant for these two calls.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace bramerio
{
    /// <summary>
    /// 字典存储
    /// </summary>
    public static class DDIC
    {
        /// <summary>
        /// 数据字典
        /// </summary>
        private static ConcurrentDictionary<EKey, string> dictionary = new ConcurrentDictionary<EKey, string>();

        /// <summary>
        /// 写入字典
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void Write(EKey key, object value)
        {
            // Any failure, such as a value Newtonsoft.Json cannot serialize, is swallowed and
            // leaves the key's previous entry untouched.
            try
            {
                // Values are kept as JSON text, so Read returns a newly deserialized object rather
                // than the written instance; for example, writing 5 stores "5".
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                // TryAdd inserts a new key and the indexer assignment then overwrites it, so
                // together they act as an upsert in which the last writer wins.
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.TryAdd(key, json);
                }
                dictionary[key] = json;
            }
            catch { }
        }

        /// <summary>
        /// 获取字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T Read<T>(EKey key)
        {
            // Every error, including stored JSON that does not fit T, collapses to the key's
            // default.
            try
            {
                if (!dictionary.ContainsKey(key))
                {
                    // A missing key yields the declared default only if it is already a T;
                    // otherwise the result is default(T).
                    return key.GetDefaultValue<T>();
                }
                // For a reference type T, stored JSON null comes back as null rather than as the
                // key's default.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(dictionary[key]);
            }
            catch
            {
                return key.GetDefaultValue<T>();
            }
        }

        /// <summary>
        /// 将指定键写入本机磁盘
        /// </summary>
        /// <param name="keys"></param>
        public static void SaveToLocal(EKey[] keys)
        {
            // Each key is handled on its own, and a failure on one is swallowed before the loop
            // moves on, so a save can be partial.
            foreach (EKey key in keys)
            {
                // Keys never written or loaded in this process are skipped, so their previously
                // persisted value stays as it was.
                if (dictionary.ContainsKey(key))
                {
                    try
                    {
                        string value = dictionary[key];
                        // It is the stored JSON string, not the original object, that passes
                        // through RSAService.RSAEncrypt before being persisted.
                        value = RSAService.RSAEncrypt(value);
                        // The value name is the key's Name via ToString, and LoadFromLocal reads
                        // from the same Major/Minor/Section location.
                        RegistryHelper.Write(key.ToString(), value, Default.Major, Default.Minor, Default.Section);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// 从本机磁盘读取指定键
        /// </summary>
        /// <param name="keys"></param>
        public static void LoadFromLocal(EKey[] keys)
        {
            // As in SaveToLocal, errors are swallowed per key, so one unreadable value does not
            // block the rest.
            foreach (EKey key in keys)
            {
                try
                {
                    string value = RegistryHelper.Read(key.ToString(), Default.Major, Default.Minor, Default.Section);
                    // An empty or whitespace result leaves any in-memory value untouched, so Read
                    // keeps returning it or the default.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }
                    // The decrypted text is stored without validation; if it is not valid JSON for
                    // the T later requested, Read returns the default.
                    value = RSAService.RSADecrypt(value);
                    // Same upsert as in Write, so a persisted value replaces whatever was already
                    // in memory.
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.TryAdd(key, value);
                    }
                    dictionary[key] = value;
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// 字典Key
    /// </summary>
    public class EKey
    {
        /// <summary>
        /// 当前加速线路Key
        /// </summary>
        public static EKey CurrentAccelerationLineItem = new EKey("CurrentAccelerationLineItem", null);
        /// <summary>
        /// 关闭窗口操作Key
        /// </summary>
        public static EKey CloseWindowOperation = new EKey("CloseWindowOperation", CloseWindowType.HideToTray);
        /// <summary>
        /// 关闭窗口提示Key
        /// </summary>
        public static EKey CloseWindowIsHint = new EKey("CloseWindowIsHint", false);
        /// <summary>
        /// 当前加速模式Key
        /// </summary>
        public static EKey CurrentAccelerationPattern = new EKey("CurrentAccelerationPattern", AccelerationPatternType.Home);
        /// <summary>
        /// 拨号Key
        /// </summary>
        public static EKey DialingCode = new EKey("DialingCode", "电信");
        /// <summary>
        /// 是否开机自动启动
        /// </summary>
        public static EKey IsAutoStart = new EKey(nameof(IsAutoStart), true);
        /// <summary>
        /// 是否启动自动登陆
        /// </summary>
        public static EKey IsAutoLogin = new EKey(nameof(IsAutoLogin), true);
        /// <summary>
        /// 新闻Key
        /// </summary>
        public static EKey News = new EKey("News", new NewsModel());
        /// <summary>
        /// 密码
        /// </summary>
        public static EKey Password = new EKey("Password",string.Empty);
        /// <summary>
        /// 请求令牌
        /// </summary>
        public static EKey AutoLoginToken = new EKey("AutoLoginToken", string.Empty);
        /// <summary>
        /// 用户名
        /// </summary>
        public static EKey Username = new EKey("Username", string.Empty);
        /// <summary>
        /// 客户端更新
        /// </summary>
        public static EKey Update = new EKey("Update", new UpdateModel());
        /// <summary>
        /// 账号信息
        /// </summary>
        public static EKey Userinfo = new EKey("Userinfo", new UserInfoModel());
        /// <summary>
        /// 团队列表
        /// </summary>
        public static EKey Rules = new EKey("Rules", null);
        /// <summary>
        /// 线路列表
        /// </summary>
        public static EKey GroupInfo = new EKey("GroupInfo", new PathGroupModel[0]);
        /// <summary>
        /// 加载模式
        /// </summary>
        public static EKey Loads = new EKey("Loads", new LoadModel[0]);
        /// <summary>
        /// 加速入口
        /// </summary>
        public static EKey Entrances = new EKey("Entrances", new string[0]);
        /// <summary>
        /// 时间密钥
        /// </summary>
        public static EKey Keys = new EKey("Entrances", new KeysModel());
        /// <summary>
        /// 已经登陆过
        /// </summary>
        public static EKey LoadedSelf = new EKey(nameof(LoadedSelf), false);
        /// <summary>
        /// Wechatid
        /// </summary>
        public static EKey WechatId = new EKey(nameof(WechatId), 0);
        /// <summary>
        /// 端口
        /// </summary>
        public static EKey Ports = new EKey("Ports", new PortsModel());
        /// <summary>
        /// 进程Pid
        /// </summary>
        public static EKey Pid = new EKey("Pid", 0);
        /// <summary>
        /// 游戏模式Pid
        /// </summary>
        public static EKey GamePid = new EKey("GamePid", 0);
        /// <summary>
        /// 进程列表
        /// </summary>
        public static EKey Processes = new EKey("Processes", new AppItemModel[0]);
        /// <summary>
        /// 加速域名列表
        /// </summary>
        public static EKey Domains = new EKey("Domains", new string[0]);
        /// <summary>
        /// ack
        /// </summary>
        public static EKey Ack = new EKey("Ack", string.Empty);
        /// <summary>
        /// MAC
        /// </summary>
        public static EKey MAC = new EKey("MAC", string.Empty);
        /// <summary>
        /// 智趣设备提示不再
        /// </summary>
        public static EKey SmartbyteIsShowDontPromptAgain = new EKey("SmartbyteIsShowDontPromptAgain", false);
        /// <summary>
        /// 是否游戏模式
        /// </summary>
        public static EKey IsGameModel = new EKey("IsGameModel", false);
        /// <summary>
        /// 邀请码
        /// </summary>
        public static EKey InvitationCode = new EKey("InvitationCode", string.Empty);
        /// <summary>
        /// 邀请码开关
        /// </summary>
        public static EKey InvitationOpen = new EKey(nameof(InvitationOpen), false);
        /// <summary>
        /// SmsId
        /// </summary>
        public static EKey SmsId = new EKey(nameof(SmsId), 0);
        /// <summary>
        /// 是否已经同意协议
        /// </summary>
        public static EKey IsAgreeAgreement = new EKey(nameof(IsAgreeAgreement), false);
        /// <summary>
        /// 是否记住我的密码
        /// </summary>
        public static EKey IsRememberPassword = new EKey(nameof(IsRememberPassword), true);
        /// <summary>
        /// 是否带可以使用代理服务
        /// </summary>
        public static EKey HighlightInvitationService = new EKey(nameof(HighlightInvitationService), true);
        /// <summary>
        /// 时间差异Secounds
        /// </summary>
        public static EKey TimeDifferenceSecounds = new EKey(nameof(TimeDifferenceSecounds), 0);

        /// <summary>
        /// 需要本机保存的Keys集合
        /// </summary>
        public static EKey[] NeedSaveLocalKeys = new EKey[] { CloseWindowOperation, IsAutoStart, IsAutoLogin, Username, Password, News, CurrentAccelerationLineItem, CurrentAccelerationPattern, CloseWindowIsHint, AutoLoginToken, Domains, Processes,MAC,SmartbyteIsShowDontPromptAgain,IsGameModel,InvitationCode,IsAgreeAgreement,IsRememberPassword,HighlightInvitationService};

        /// <summary>
        /// 字典Key
        /// </summary>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        protected EKey(string name, object defaultValue)
        {
            // The constructor is protected, so keys come only from the static fields here or from
            // subclasses.
            Name = name;
            // Held as object; GetDefaultValue hands it out only when its runtime type matches the
            // requested T.
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// 键名称
        /// </summary>
        private string Name { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        private object DefaultValue { get; set; }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Used as the persisted value name, so changing a key's Name changes where its value
            // is saved and loaded.
            return Name.ToString();
        }

        /// <summary>
        /// 获取默认值
        /// </summary>
        /// <returns></returns>
        public T GetDefaultValue<T>()
        {
            // A null default fails this check, and so does a mismatched type; for example,
            // Read<int> on CloseWindowIsHint, whose default is a boxed false, gives 0.
            if (DefaultValue is T)
            {
                // Returns the shared default instance itself, so mutable defaults such as the
                // NewsModel or the empty arrays are the same object on every call.
                return (T)DefaultValue;
            }
            return default;
        }
    }
}
