using System.Collections.Generic;
using System.Runtime.Serialization;

namespace bramerio
{
    /// <summary>
    /// 资讯：公告与常见问题
    /// </summary>
    [DataContract]
    public class NewsModel
    {
        [DataMember(Name = "notice_list")]
        public List<NewsItemModel> NoticeList { get; set; } = new List<NewsItemModel>();

        [DataMember(Name = "question_list")]
        public List<NewsItemModel> QuestionList { get; set; } = new List<NewsItemModel>();
    }

    [DataContract]
    public class NewsItemModel
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "time")]
        public string Time { get; set; }
    }
}
