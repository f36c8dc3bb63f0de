using Newtonsoft.Json.Linq;
using System;
using System.Web;

namespace bramerio
{
  public class WechatLoginWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    internal WebControl webView;
    private bool _contentLoaded;
    public WechatLoginWindow()
    {
      this.InitializeComponent();
      this.webView.Url = Default.Domain + "v5230v" + HttpUtility.UrlEncode(RSAService.RSAEncrypt(Newtonsoft.Json.JsonConvert.SerializeObject(new
      {
        Mac = SystemParamHelper.Mac,
        Version = SystemParamHelper.ClientVersion,
        Platform = "pc",
        LangType = 1
      })));
      LOG.DEBUG(this.webView.Url ?? "");
    }

    public void WechatLogin(string value)
    {
      this.Close();
      try
      {
        ResponseModel<LoginModel> response = PostHelper.ParseWebReturnValue<ResponseModel<LoginModel>>(value);
        if (response.Code == 3281)
        {
          JObject jObject = JObject.Parse(RSAService.RSADecrypt(value));
          DDIC.Write(EKey.WechatId, jObject["data"].Value<int>("id"));
          GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(ApplicationPageType.BindingPhone, MessengerToken.ChangeToOtherWindowPageCommand);
        }
        else
        {
          GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(response.Data, MessengerToken.LoginSuccessfully);
        }
      }
      catch
      {
      }
    }

    private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      this.Left = this.Left + 75.0;
      this.Top = this.Top + 15.0;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
      {
        return;
      }
      this._contentLoaded = true;
      System.Uri resourceLocator = new System.Uri("WechatLoginWindow.xaml", System.UriKind.Relative);
      System.Windows.Application.LoadComponent((object) this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          ((WechatLoginWindow) target).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
          break;
        case 2:
          this.webView = (WebControl) target;
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }
  }
}
