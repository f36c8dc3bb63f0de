namespace bramerio {

    /// <summary>
    /// 问题通知框设计时模型。<br />
    /// question notice item design model.
    /// </summary>
    public class QuestionNoticeItemDesignModel : QuestionNoticeItemViewModel {

        /// <summary>
        /// 初始化QuestionNoticeItemDesignModel实例。<br />
        /// QuestionNoticeItemDesignModel inital.
        /// </summary>
        public QuestionNoticeItemDesignModel() {
            // These are sample values shown only at design time.
            Content = "我是内容";
            Date = "2014-01-01";
            IsEven = true;
        }
        /// <summary>
        /// Gets the Instance 值。 <br />
        /// Instance property.
        /// </summary>
        public static QuestionNoticeItemDesignModel Instance {
            // Each read returns a new instance, so design-time bindings never share state.
            get {
                return new QuestionNoticeItemDesignModel();
            }
        }
    }
}
