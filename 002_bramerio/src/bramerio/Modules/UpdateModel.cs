namespace bramerio
{
    /// <summary>
    /// 待安装的更新
    /// </summary>
    public class UpdateModel
    {
        public bool need_update { get; set; }

        /// <summary>
        /// 更新包的SHA1（即更新包的文件名）
        /// </summary>
        public string Sha1 { get; set; }

        public string DownloadUrl { get; set; }
    }
}
