/*
 * Data contracts for a notice received as JSON. The outer object holds a message box under
 * "notice", which carries a title, content and a "button_list" of buttons, each with text, an
 * action code and a URL. The DataMember names fix the keys, so a property can be renamed freely,
 * but changing a Name changes which key is read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    [DataContract]
    public class WebNotice
    {
        private WebMessageBox _WebMessageBox;
        [DataMember(Name = "notice")]
        public WebMessageBox WebMessageBox { get => _WebMessageBox; set => _WebMessageBox = value; }
    }

    [DataContract]
    public class WebMessageBox
    {
        private string _Title;
        [DataMember(Name = "title")]
        public string Title { get => _Title; set => _Title = value; }

        private string _Content;
        [DataMember(Name = "content")]
        public string Content { get => _Content; set => _Content = value; }

        /// <summary>
        /// If "button_list" is absent, the list stays null, so readers need a null check before
        /// iterating.
        /// </summary>
        private List<WebButton> _Buttons;
        [DataMember(Name = "button_list")]
        public List<WebButton> Buttons { get => _Buttons; set => _Buttons = value; }
    }

    [DataContract]
    public class WebButton
    {
        private string _Content;
        [DataMember(Name = "text")]
        public string Content { get => _Content; set => _Content = value; }

        private WebButtonType _ActionType;
        [DataMember(Name = "action_code")]
        public WebButtonType ActionType { get => _ActionType; set => _ActionType = value; }

        private string _Url;
        [DataMember(Name ="url")]
        public string Url { get => _Url; set => _Url = value; }
    }
}
