using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DisableAndEnableIPv6;
using GalaSoft.MvvmLight.Messaging;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;

namespace bramerio
{
  public class App : System.Windows.Application
  {
    private static MutexHelper mutexHelper;
    private TaskbarIcon mTaskbar;
    private bool _contentLoaded;
    public static MutexHelper MutexHelper
    {
      get
      {
        return App.mutexHelper;
      }
      set
      {
        App.mutexHelper = value;
      }
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      Thread.Sleep(500);
      App.MutexHelper = new MutexHelper("Gogoax客户端");
      if (!App.MutexHelper.Lock())
      {
        WindowUtil.Normal(Default.Title);
        Environment.Exit(-1);
        return;
      }
      DDIC.LoadFromLocal(EKey.NeedSaveLocalKeys);
      string[] savedDomains = DDIC.Read<string[]>(EKey.Domains);
      if (savedDomains != null && savedDomains.Length > 0)
      {
        HashSet<string> hashSet = new HashSet<string>(Default.Domains);
        for (int i = 0; i < savedDomains.Length; i++)
        {
          string item = savedDomains[i];
          hashSet.Add(item);
        }
        Default.Domains = hashSet.ToArray<string>();
      }
      FileHelper.DeleteAllFiles(Environment.CurrentDirectory + "\\images\\cache");
      try
      {
        if (SystemParameters.MenuDropAlignment)
        {
          typeof(SystemParameters).GetField("_menuDropAlignment", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        }
      }
      catch
      {
      }
      if (File.Exists(".v6"))
      {
        try
        {
          File.Delete(".v6");
        }
        catch
        {
        }
        try
        {
          IPv6Service.Disable();
        }
        catch
        {
        }
        try
        {
          if (Clipboard.ContainsText(TextDataFormat.Text))
          {
            string text = Clipboard.GetText(TextDataFormat.Text);
            if (text != null && text.Length == 11 && text.StartsWith("888"))
            {
              string invitationCode = text.Substring(3);
              LOG.DEBUG("用户代码: " + invitationCode);
              DDIC.Write(EKey.InvitationCode, invitationCode);
            }
          }
        }
        catch
        {
        }
      }
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
      if (e.Args.Length > 0)
      {
        if (e.Args[0] == "/self")
        {
          DDIC.Write(EKey.LoadedSelf, true);
        }
      }
      this.mTaskbar = (TaskbarIcon)this.FindResource("NotifyIcon");
      Messenger.Default.Register<object>(this, MessengerToken.EnvironmentExit, this.OnEnvironmentSwitched);
      base.OnStartup(e);
      AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
      base.DispatcherUnhandledException += this.App_DispatcherUnhandledException;
    }

    private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      e.Handled = true;
      string text = string.Format("App_DispatcherUnhandledException: \n{0}", e.Exception);
      LOG.ERROR(text);
      WebService.ErrorLog(text);
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      string text = string.Format("CurrentDomain_UnhandledException: \n{0}", e.ExceptionObject);
      LOG.ERROR(text);
      WebService.ErrorLog(text);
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
      this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
      System.Uri resourceLocator = new System.Uri("App.xaml", System.UriKind.Relative);
      System.Windows.Application.LoadComponent((object) this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.STAThread]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public static void Main()
    {
      App app = new App();
      app.InitializeComponent();
      app.Run();
    }

    private void OnEnvironmentSwitched(object sender)
    {
      this.mTaskbar.Dispose();
    }
  }
}
