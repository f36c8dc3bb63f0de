using System;

namespace bramerio
{
  public class QuitWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    private bool _contentLoaded;
    public QuitWindow()
    {
      this.InitializeComponent();
    }

    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      this.Close();
      if (DDIC.Read<CloseWindowType>(EKey.CloseWindowOperation) == CloseWindowType.ExitAPP)
      {
        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, MessengerToken.ExitApp);
      }
      else
        WindowUtil.Hide(Default.Title);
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
      System.Uri resourceLocator = new System.Uri("QuitWindow.xaml", System.UriKind.Relative);
      System.Windows.Application.LoadComponent((object) this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
      if (connectionId == 1)
      {
        ((System.Windows.Controls.Button) target).Click += new System.Windows.RoutedEventHandler(this.Button_Click);
      }
      else
      {
        this._contentLoaded = true;
      }
    }
  }
}
