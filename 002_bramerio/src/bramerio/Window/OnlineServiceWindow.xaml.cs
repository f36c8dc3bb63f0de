using System;

namespace bramerio
{
  public class OnlineServiceWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    internal WebControl webView;
    private bool _contentLoaded;
    public OnlineServiceWindow()
    {
      this.InitializeComponent();
      string str = "https://chat147503.chatlink35.com/wechat.php?SERVERTAG=v5230v";
      str += "dWlkPTEwMDQ1MTM5Jn给g==v5230v";
      str += string.Format("VVJMPS9ocnEvd2VjaGF0L3Vva.Id.php?v={0}", DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid);
      str += "dC5waHBiErmanK.Cm1IEI.KGhvcml6b250YWxPZmZzZXQuXFx2ZXJ0aWNhbE9mZnNldC7obvljdGVEZXNjcmlwdGlvbu.KbIsIgFDK";
      this.webView.Url = str;
    }

    private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      this.Left = this.Left + 180.0;
      this.Top = this.Top + 80.0;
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
      System.Uri resourceLocator = new System.Uri("OnlineServiceWindow.xaml", System.UriKind.Relative);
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
          ((OnlineServiceWindow) target).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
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
