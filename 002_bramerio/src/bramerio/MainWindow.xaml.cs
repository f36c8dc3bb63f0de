using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace bramerio
{
  public class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
  {
    internal System.Windows.Controls.Frame MainFrame;
    private bool _contentLoaded;
    public MainWindow()
    {
      this.InitializeComponent();
      GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.WebMessageBox, this.ShowWebMessageBox);
      GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.CloseWindowMenu, this.OpenWindowMenu);
    }

    private void ShowWebMessageBox(object obj)
    {
      System.Threading.Tasks.Task.Factory.StartNew(delegate
      {
        Thread.Sleep(300);
        WebMessageBox webMessageBox = obj as WebMessageBox;
        if (webMessageBox != null)
        {
          DialogManager.WebShow(webMessageBox, this);
        }
      });
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      if (!DDIC.Read<bool>(EKey.CloseWindowIsHint))
      {
        WindowUtil.Normal(Default.Title);
        QuitWindow quitWindow = new QuitWindow();
        quitWindow.Owner = this;
        quitWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        quitWindow.ShowDialog();
        return;
      }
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
      System.Uri resourceLocator = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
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
          ((MainWindow) target).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
          break;
        case 2:
          this.MainFrame = (System.Windows.Controls.Frame) target;
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }

    private void OpenWindowMenu(object value)
    {
      Application.Current.Dispatcher.BeginInvoke(new System.Action(this.ClosePopup), new object[0]);
    }

    private void ClosePopup()
    {
      object obj = this.Template.FindName("Popup_Main", this);
      Popup popup = obj as Popup;
      if (popup != null)
      {
        popup.IsOpen = false;
      }
    }
  }
}
