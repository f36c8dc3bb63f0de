/*
 * Gives the designer a notice item with placeholder content and an empty link; the static Instance
 * property returns a fresh object on every read.
 */
using GalaSoft.MvvmLight;

namespace bramerio
{
    /// <summary>
    /// 设计器数据模型
    /// </summary>
    public class NoticeItemDesignModel : NoticeItemViewModel
    {
        public static NoticeItemDesignModel Instance
        {
            get
            {
                return new NoticeItemDesignModel();
            }
        }

        public NoticeItemDesignModel()
            : base()
        {
            Content = "内容未加载";
            JumpLink = "";
        }

    }
}
