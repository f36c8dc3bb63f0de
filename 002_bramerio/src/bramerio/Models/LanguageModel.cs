/*
 * Holds the login screen's display strings as a data contract, so they can be serialized and read
 * back as JSON or XML.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class LanguageModel
    {
        /// <summary>
        /// 登陆主标题
        /// </summary>
        [DataMember]
        public string LOGIN_MAIN_TITLE { get; set; }

        /// <summary>
        /// 登陆副标题
        /// </summary>
        [DataMember]
        public string LOGIN_SUBHEAD { get; set; }

        /// <summary>
        /// 登陆界面用户名提示
        /// </summary>
        [DataMember]
        public string LOGIN_ENTER_USERNAME { get; set; }

        /// <summary>
        /// 登陆界面密码
        /// </summary>
        [DataMember]
        public string LOGIN_ENTER_PASSWORD { get; set; }

        /// <summary>
        /// 登陆界面自动登陆
        /// </summary>
        [DataMember]
        public string LOGIN_AUTO_LOGIN { get; set; }

        /// <summary>
        /// 登陆界面忘记密码
        /// </summary>
        [DataMember]
        public string LOGIN_FORGET_PASSWORD { get; set; }

        /// <summary>
        /// The constructor fills the Chinese defaults. DataContract deserialization does not run
        /// constructors, so a member missing from the input stays null rather than taking these
        /// defaults.
        /// </summary>
        public LanguageModel()
        {
            this.LOGIN_MAIN_TITLE = "登录";
            this.LOGIN_SUBHEAD = "云盘管理工具";
            this.LOGIN_ENTER_USERNAME = "输入您的GoGo ID";
            this.LOGIN_ENTER_PASSWORD = "输入您的密码";
            this.LOGIN_AUTO_LOGIN = "自动登录";
            this.LOGIN_FORGET_PASSWORD = "忘记密码？";
        }
    }
}
