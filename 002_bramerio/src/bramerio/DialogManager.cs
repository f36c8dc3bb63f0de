/*
 * Builds a DialogViewModel for each kind of prompt, wraps it in a DialogWindow owned by the given
 * window or the application's main window, and shows it modally. UIShowDialog blocks the caller
 * and returns the choice the window writes back into the model. Every other method queues the
 * window on the application dispatcher with BeginInvoke, so it returns at once, and it handles the
 * user's choice inside the queued callback after the window closes: opening a page, starting the
 * services console, or saving a setting.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Interop;
using IPLib;

namespace bramerio
{
    /// <summary>
    /// 弹窗管理者
    /// </summary>
    public class DialogManager
    {
        /// <summary>
        /// 以对话框的形式显示指定的消息框
        /// </summary>
        /// <param name="content">引发对象的内容</param>
        /// <param name="title">对话框标题</param>
        /// <param name="type">显示的type</param>
        /// <param name="owner">显示提示框的owner,不设置默认为MainWindow</param>
        /// <returns>显示框的结果</returns>
        public static DialogResultType UIShowDialog(string content, string title = "弹窗提示", DialogType type = DialogType.Yes, Window owner = null)
        {
            // The model is both input and output: DialogWindow records the user's choice in
            // model.DialogResult, which is read once ShowDialog returns.
            var model = new DialogViewModel
            {
                Content = content,
                Title = title,
                DialogType = type,
            };
            // A null owner falls back to Application.Current.MainWindow, and CenterOwner places
            // the dialog over whichever window ends up as owner.
            var win = new DialogWindow(model)
            {
                Owner = owner ?? Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // ShowDialog blocks until the window closes, so the value returned below is the user's
            // final choice.
            win.ShowDialog();
            return model.DialogResult;
        }

        /// <summary>
        /// 关键函数，是弹窗不会出现卡死被卡死的情况，
        /// 这个里面已经是弹出一个ShowDialog其他的也是弹出了ShowDialog
        /// </summary>
        /// <param name="content">引发对象的内容</param>
        /// <param name="title">对话框标题</param>
        /// <param name="owner">显示提示框的owner,不设置默认为MainWindow</param>
        public static void Show(string content, string title = "弹窗提示", Window owner = null)
        {
            // The dialog appears later than this call, so nothing is returned and the caller
            // cannot learn which button was pressed.
            var model = new DialogViewModel
            {
                Content = content,
                Title = title,
                DialogType = DialogType.Yes,
            };
            // BeginInvoke queues the delegate on the UI dispatcher and returns immediately, so the
            // caller never waits on this dialog even when it is already inside another modal
            // dialog; model and owner travel as delegate arguments.
            Application.Current.Dispatcher.BeginInvoke(new Action<DialogViewModel, Window>((mModel, mOwner) =>
            {
                var win = new DialogWindow(mModel)
                {
                    Owner = mOwner ?? Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // With DialogType.Yes there is only a confirmation, so the result is not
                // inspected.
                win.ShowDialog();
            }), model, owner);
        }

        /// <summary>
        /// 异常弹框
        /// </summary>
        /// <param name="e">异常对象</param>
        /// <param name="title">弹框标题</param>
        public static void Exception(Exception e, string title = "异常提示")
        {
            // The log gets the full exception text from string.Format, which includes its type and
            // stack trace, while the dialog shows only e.Message.
            LOG.ERROR(string.Format("弹窗异常 {0}:{1}", title, e));
            //案例: 错误提示:找不到文件
            Show(e.Message, title);
        }

        /// <summary>
        /// 内核异常弹框(把异常的提示信息给弹出来,之前都是显示一个统一的错误)
        /// </summary>
        /// <param name="kernelException">异常对象</param>
        public static void KernelException(KernelException kernelException)
        {
            //内核错误
            var model = new DialogViewModel
            {
                Content = kernelException.Message,
                Title = "错误提示",
                DialogType = DialogType.SolutionCancel,
            };

            // Failures to create the service or a file replace the kernel message with a reinstall
            // prompt; every other type shows its own message.
            if (kernelException.Type == KernelExceptionType.CreateServiceFail
                || kernelException.Type == KernelExceptionType.CreateFileFail)
            {
                model.Content = "安装不完整,请重新安装!";
            }

            // The owner argument is null here, so the dialog always centres on the main window.
            Application.Current.Dispatcher.BeginInvoke(new Action<DialogViewModel, Window>((mModel, mOwner) =>
            {
                var win = new DialogWindow(mModel)
                {
                    Owner = mOwner ?? Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.ShowDialog();
                // Only a Yes result opens the download page; closing the dialog any other way does
                // nothing more.
                if (mModel.DialogResult == DialogResultType.Yes)
                {
                    //點擊了立即下載
                    BrowserHelper.OpenStaticUrl("https://download.client.example/");
                }
            }), model, null);
        }

        /// <summary>
        /// 弹出服务没启动的提示
        /// </summary>
        public static void ServiceRemind()
        {
            // A true stored flag means the user earlier ticked "don't prompt again", so the
            // reminder is skipped permanently.
            if (DDIC.Read<bool>(EKey.SmartbyteIsShowDontPromptAgain))
            {
                return;
            }

            if (!SystemHelper.CheckServiceIsStart("SmartByte"))
            {
                return;
            }

            // IsShowDontPromptAgain makes the window offer the checkbox, and DontPromptAgain
            // starts false so that only the user's tick can set it.
            var model = new DialogViewModel
            {
                Content = "您当前手机版客户端的后台组件安装失败，可以尝试刷新列表获取最新版本；或者双击此电脑版客户端，进入服务启动页面操作（目前支持2.8.1及以上版本）。\r\n\r\n启动/改变服务状态后，点已完成。",
                Title = "温馨提示",
                DialogType = DialogType.SolutionOpen,
                IsShowDontPromptAgain = true,
                DontPromptAgain = false
            };
            Application.Current.Dispatcher.BeginInvoke(new Action<DialogViewModel, Window>((mModel, mOwner) =>
            {
                var win = new DialogWindow(mModel)
                {
                    Owner = mOwner ?? Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.ShowDialog();
                // Yes opens the download page in a browser, Cancel launches the Windows services
                // console through Process.Start, and any other result does nothing.
                if (mModel.DialogResult == DialogResultType.Yes)
                {
                    //点击了下载客户端
                    BrowserHelper.OpenStaticUrl("https://download.client.example/");
                }
                else if (mModel.DialogResult == DialogResultType.Cancel)
                {
                    //点击了启动服务
                    System.Diagnostics.Process.Start(@"services.msc", "");
                }

                // The flag is saved whichever button was pressed, and it is saved only after the
                // window closes, so the guard at the top sees it on the next call.
                if (mModel.DontPromptAgain)
                {
                    DDIC.Write(EKey.SmartbyteIsShowDontPromptAgain, true);
                }
            }), model, null);
        }

        /// <summary>
        /// 显示web弹窗
        /// </summary>
        /// <param name="webMessageBox">web弹窗对象</param>
        /// <param name="owner">显示提示框的owner,不设置默认为MainWindow</param>
        public static void WebShow(WebMessageBox webMessageBox, Window owner = null)
        {
            // The web dialog takes its text and title from the web message, and its buttons come
            // from the list below.
            var model = new DialogViewModel
            {
                Content = webMessageBox.Content,
                Title = webMessageBox.Title,
                DialogType = DialogType.Web
            };

            // The first button fills the right slot and the second fills the left slot, and any
            // buttons after those two are ignored. For example, a one-item list sets only the
            // right button, and a null or empty list leaves both slots at the model defaults.
            if (webMessageBox.Buttons != null && webMessageBox.Buttons.Count >= 1)
            {
                model.RightButtonContent = webMessageBox.Buttons[0].Content;
                model.WebRightButton = webMessageBox.Buttons[0];
            }
            if (webMessageBox.Buttons != null && webMessageBox.Buttons.Count >= 2)
            {
                model.LeftButtonContent = webMessageBox.Buttons[1].Content;
                model.WebLeftButton = webMessageBox.Buttons[1];
            }

            // Queued like Show, so the caller's owner is honoured but no result is reported back.
            Application.Current.Dispatcher.BeginInvoke(new Action<DialogViewModel, Window>((mModel, mOwner) =>
            {
                var win = new DialogWindow(mModel)
                {
                    Owner = mOwner ?? Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.ShowDialog();
            }), model, owner);
        }

        /// <summary>
        /// steam的等待弹窗
        /// </summary>
        public static void Steam()
        {
            // A wait prompt whose Yes choice leads to a help page.
            var model = new DialogViewModel
            {
                Content = "当前游戏可能需要等待1-3分钟来完成配置。\r\n\r\n请稍等，等待结束后，请重启steam或电脑来刷新网络配置。",
                Title = "steam配置提示",
                DialogType = DialogType.SolutionCancel,
            };
            Application.Current.Dispatcher.BeginInvoke(new Action<DialogViewModel, Window>((mModel, mOwner) =>
            {
                var win = new DialogWindow(mModel)
                {
                    Owner = mOwner ?? Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.ShowDialog();
                // Only Yes opens the help page; other results just close the prompt.
                if (mModel.DialogResult == DialogResultType.Yes)
                {
                    BrowserHelper.OpenStaticUrl("https://steam-help.client.example/");
                }
            }), model, null);
        }
    }
}
