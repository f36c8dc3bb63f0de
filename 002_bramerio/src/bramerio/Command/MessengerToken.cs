/*
 * Defines the string tokens that pair Messenger.Default senders with the handlers registered for
 * them. Each token's value is its own field name through nameof, so all the token fields hold
 * distinct values and renaming a field also changes the token. A sender reaches a handler only
 * when both use the same field; CommandManager, for example, registers on
 * CreateNewWindowWithMainWindow and RechargeCommandyCommand. FastLogountError is the one member
 * that is not a token but user-facing message text.
 */
namespace bramerio
{
    /// <summary>
    /// Messenger matches tokens with Equals, so any string equal to a field's value reaches the
    /// same handlers as the field itself.
    /// </summary>
    public class MessengerToken
    {
        /// <summary>
        /// 通过View打开新窗口，显示指定页面
        /// </summary>
        public readonly static string ChangeToOtherWindowPageCommand = nameof(ChangeToOtherWindowPageCommand);

        /// <summary>
        /// 切换线路调节模式
        /// </summary>
        public readonly static string ChangeCurrentAccelerationPatternCommand = nameof(ChangeCurrentAccelerationPatternCommand);

        /// <summary>
        /// 切换线路对应设置参数
        /// </summary>
        public readonly static string ChangeCurrentAccelerationLineItemCommand = nameof(ChangeCurrentAccelerationLineItemCommand);

        /// <summary>
        /// 切换主界面内容区域显示什么内容
        /// </summary>
        public readonly static string ChangeCurrentAttachContentPageCommand = nameof(ChangeCurrentAttachContentPageCommand);

        /// <summary>
        /// 通过 model 打开新窗口，显示指定页面
        /// </summary>
        public readonly static string CreateNewWindowWithMainWindow = nameof(CreateNewWindowWithMainWindow);

        public readonly static string ExitApp = nameof(ExitApp);

        /// <summary>
        /// 登录成功之后，首先执行的操作
        /// </summary>
        public readonly static string LoginSuccessfully = nameof(LoginSuccessfully);

        /// <summary>
        /// LogoutSuccessfully and LogoutCommand are separate tokens; a handler registered on one
        /// never receives messages sent on the other.
        /// </summary>
        public readonly static string LogoutSuccessfully = nameof(LogoutSuccessfully);

        public readonly static string LogoutCommand = nameof(LogoutCommand);
        public readonly static string SaveParameter = nameof(SaveParameter);

        public readonly static string UpdateUserinfo = nameof(UpdateUserinfo);

        /// <summary>
        /// 请求用户信息
        /// </summary>
        public readonly static string RequestUserininfo = nameof(RequestUserininfo);

        /// <summary>
        /// 充值信息
        /// </summary>
        public readonly static string RechargeCommandyCommand = nameof(RechargeCommandyCommand);

        public readonly static string WebMessageBox = nameof(WebMessageBox);

        /// <summary>
        /// 更新当前使用的线路
        /// </summary>
        public readonly static string UpdateCurrentLineItemCommand = nameof(UpdateCurrentLineItemCommand);

        public readonly static string UpdateProxyProgramCommand = nameof(UpdateProxyProgramCommand);

        public readonly static string EnvironmentExit = nameof(EnvironmentExit);

        public readonly static string CloseWindowMenu = nameof(CloseWindowMenu);

        /// <summary>
        /// StopAcceleration and FastStopAcceleration are also separate tokens, so each needs its
        /// own registration.
        /// </summary>
        public readonly static string StopAcceleration = nameof(StopAcceleration);

        public readonly static string FastStopAcceleration = nameof(FastStopAcceleration);

        public readonly static string IsCheckedDialing = nameof(IsCheckedDialing);

        /// <summary>
        /// 启动加速中不能注销的提示
        /// </summary>
        public readonly static string FastLogountError = "正在启动加速，请稍后再注销";
    }
}
