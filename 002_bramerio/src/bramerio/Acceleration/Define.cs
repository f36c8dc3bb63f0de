namespace bramerio
{
    public static class Define
    {
        /// <summary>
        /// 本程序的进程名，应用模式下一并加速（本地中转由本进程发出）
        /// </summary>
        public const string SELF_APP_NAME = "bramerio";
    }
}
