namespace bramerio
{
    public class MessengerToken
    {
        /// <summary>
        /// 通过View打开新窗口，显示指定页面
        /// </summary>
        public readonly static string ChangeToOtherWindowPageCommand;

        /// <summary>
        /// 切换线路调节模式
        /// </summary>
        public readonly static string ChangeCurrentAccelerationPatternCommand;

        /// <summary>
        /// 切换线路对应设置参数
        /// </summary>
        public readonly static string ChangeCurrentAccelerationLineItemCommand;

        /// <summary>
        /// 切换主界面内容区域显示什么内容
        /// </summary>
        public readonly static string ChangeCurrentAttachContentPageCommand;

        /// <summary>
        /// 通过 model 打开新窗口，显示指定页面
        /// </summary>
        public readonly static string CreateNewWindowWithMainWindow;

        public readonly static string ExitApp;

        /// <summary>
        /// 登录成功之后，首先执行的操作
        /// </summary>
        public readonly static string LoginSuccessfully;

        public readonly static string LogoutSuccessfully;

        public readonly static string LogoutCommand;
        public readonly static string SaveParameter;

        public readonly static string UpdateUserinfo;

        /// <summary>
        /// 请求用户信息
        /// </summary>
        public readonly static string RequestUserininfo;

        /// <summary>
        /// 充值信息
        /// </summary>
        public readonly static string RechargeCommandyCommand;

        public readonly static string WebMessageBox;

        /// <summary>
        /// 更新当前使用的线路
        /// </summary>
        public readonly static string UpdateCurrentLineItemCommand;

        public readonly static string UpdateProxyProgramCommand;

        public readonly static string EnvironmentExit;

        public readonly static string CloseWindowMenu;

        public readonly static string StopAcceleration;

        public readonly static string FastStopAcceleration;

        public readonly static string IsCheckedDialing;
    }
}
