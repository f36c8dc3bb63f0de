using System.Configuration;

namespace bramerio.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// 客户端版本，随请求上报
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("6.8.8.1")]
        public string MajorVersion
        {
            get { return (string)this["MajorVersion"]; }
        }
    }
}
