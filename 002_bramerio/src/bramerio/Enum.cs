/*
 * Declares the shared enumerations for pages, dialogs, lines, registration, server load, signal
 * quality, buttons and windows. Some members are aliases that share a number with another member,
 * so a switch can list only one of each pair, and Enum.ToString may return either name.
 */
namespace bramerio
{
    public enum AccelerationPatternType
    {
        Smart,
        Home,
        Global,
        Apps
    }

    public enum AppItemType
    {
        Normal,
        Add
    }

    public enum ApplicationPageType
    {
        None,
        /// <summary>
        /// Unknown and None are both 0, so default(ApplicationPageType) is that shared value.
        /// </summary>
        Unknown = None,
        /// <summary>
        /// Startup follows the alias and so takes 1.
        /// </summary>
        Startup,
        AutoLogin,
        Login,
        QRCodeLogin,
        PhoneRegister,
        EmailRegister,
        BindingPhone,
        Acceleration,
        AccelerationPattern,
        Line,
        Update,
        Pattern,
        ForgetPassword,
        Aboutus,
        Setting,
        Userinfo
    }

    public enum CloseWindowType
    {
        HideToTray,
        ExitAPP
    }

    public enum DialogResultType
    {
        Other,
        Yes,
        Cancel,
        Pay,
        PaySucessful,
        PayFail,
        Register,
        Invite,
        FreeTime
    }

    public enum DialogType
    {
        Yes,
        YesCancel,
        PayCancel,
        PaySucessfulFail,
        Web,
        RegisterCancel,
        SelectOtherLine,
        SolutionCancel,
        SolutionOpen,
        InviteFreeTime,
        InvitePay,
        /// <summary>
        /// 支付界面用户请求的免费时间弹窗
        /// </summary>
        PayFreeTime
    }

    /// <summary>
    /// Backed by uint; big is 0, so default(EdianType) is big.
    /// </summary>
    public enum EdianType : uint
    {
        big, //我们有的，1234，正序
        little//与我们的不同，4321 反序
    }

    public enum LineType
    {
        GameAuto,
        MovieAuto,
        Free,
        Vip,
        /// <summary>
        /// MOVIE, Direct and Bypass reuse 1, 2 and 3 from MovieAuto, Free and Vip.
        /// </summary>
        MOVIE = MovieAuto,
        Direct = Free,
        Bypass = Vip,
        /// <summary>
        /// Null follows Bypass (3) and so takes 4.
        /// </summary>
        Null
    }

    public enum RegisterType
    {
        /// <summary>
        /// Numbering starts at 1, so default(RegisterType), 0, matches no named member.
        /// </summary>
        Phone = 1,
        Email = 2,
        BindPhone = 3,
        ForgetPassword = 4
    }

    public enum ServerLoadStatus
    {
        Low,
        Hight,
        Full,
        /// <summary>
        /// High is an alias of Hight, both 1.
        /// </summary>
        High = Hight
    }

    public enum SignalStatus
    {
        Bad,
        Normal,
        Good
    }

    public enum WebButtonType
    {
        /// <summary>
        /// Values run from 1 to 7, so 0 has no name.
        /// </summary>
        Copy = 1,
        TopUp = 2,
        Logout = 3,
        ExitAPP = 4,
        StopSpeed = 5,
        Cancel = 6,
        JumpURL = 7
    }

    public enum WindowType
    {
        Setting,
        Feedback,
        PlaceOfOwnership,
        HelpAnnouncement,
        ImportDesktopApplications,
        OnlineService
    }
}
