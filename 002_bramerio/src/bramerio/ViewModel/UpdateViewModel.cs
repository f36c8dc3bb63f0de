/*
 * Downloads, checks and installs the update described by the stored UpdateModel. On load it
 * empties and recreates the update folder under the current directory and starts an asynchronous
 * download of update.zip, reporting percent into Progress. When the download finishes, a SHA1
 * mismatch leads to DownloadFail. Otherwise the zip is extracted to update\new and copied over the
 * application folder, with the files it replaces moved to update\old. DownloadSuccess then starts
 * UpdateRun.exe and exits.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using GalaSoft.MvvmLight.Command;
using Ionic.Zip;

namespace bramerio
{
    public class UpdateViewModel : ViewModelBase
    {
        private int _Progress;
        public int Progress { get => _Progress; set => Set(() => Progress, ref _Progress, value); }

        private WebClient downloadClient { get; set; }

        private string DownloadUrl { get; set; }
        private string DownloadSha1 { get; set; }

        public System.Windows.Input.ICommand LoadedCommand { get; set; }

        public UpdateViewModel()
        {
            _Progress = 1;

            //加载命令
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
        }

        private void LoadedCommandExcute()
        {
            // The Update key must already hold a model; StartupViewModel writes it before
            // switching to this page.
            var myUpdateModel = DDIC.Read<UpdateModel>(EKey.Update);
            DownloadUrl = myUpdateModel.DownloadUrl;
            DownloadSha1 = myUpdateModel.Sha1;

            //删除并重建更新文件夹
            string myDir = System.Environment.CurrentDirectory + "\\update";
            string myUpdateDir = myDir + "\\update.zip";
            // Clearing first keeps files from an earlier run out of new and old; an error creating
            // the folder is ignored.
            FileHelper.DeleteAllFiles(myDir);
            try
            {
                Directory.CreateDirectory(myDir);
            }
            catch
            {

            }

            //下载更新包
            this.downloadClient = FileHelper.AsyncHttpDownload(DownloadUrl ?? "", myUpdateDir, new FileHelper.DownloadProgressChanged(DownloadProgressChanged), new FileHelper.DownloadFileFinish(DownloadFileFinish));
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
        }

        private void DownloadFileFinish(object sender, AsyncCompletedEventArgs e)
        {
            Progress = 100;

            Thread.Sleep(100);
            // These paths must match the ones built in LoadedCommandExcute, because the hash and
            // the extraction read the zip written there.
            string myUpdateDir = System.Environment.CurrentDirectory + "\\update";
            string myUpdateFile = myUpdateDir + "\\update.zip";

            //验证文件sha1
            var mySha1 = Sha1Helper.FileSha1(myUpdateFile);
            // The check is exact string equality with the stored Sha1, so both values need the
            // same format and letter case.
            if (mySha1 != DownloadSha1)
            {
                LOG.DEBUG("sha1验证失败" + mySha1);
                DownloadFail();
                return;
            }

            string myNewDir = myUpdateDir + "\\new";
            string myOldDir = myUpdateDir + "\\old";
            //解压到新目录
            Directory.CreateDirectory(myNewDir);
            using (var zipFile = new ZipFile(myUpdateFile))
            {
                zipFile.ExtractAll(myNewDir, ExtractExistingFileAction.OverwriteSilently);
            }

            //新目录文件替换根目录
            Stack<string> paths = new Stack<string>();
            // Walks the extracted tree with an explicit stack, mapping each path by replacing the
            // new-folder prefix. For example, update\new\bin\a.dll moves the existing bin\a.dll to
            // update\old\bin\a.dll and copies the new file to bin\a.dll.
            paths.Push(myNewDir);
            while (paths.Count > 0)
            {
                string tmp = paths.Pop();
                // A directory only creates the matching folders under old and under the
                // application root, then pushes its files and subfolders.
                if (Directory.Exists(tmp))
                {
                    string oldDir = tmp.Replace(myNewDir, myOldDir);
                    //创建旧目录
                    if (!Directory.Exists(oldDir))
                    {
                        Directory.CreateDirectory(oldDir);
                    }
                    //创建根目录下对应的目录
                    Directory.CreateDirectory(tmp.Replace(myNewDir, System.Environment.CurrentDirectory));

                    //遍历子文件
                    string[] files = Directory.GetFiles(tmp);
                    for (int i = 0; i < files.Length; i++)
                    {
                        paths.Push(files[i]);
                    }
                    //遍历子文件夹
                    files = Directory.GetDirectories(tmp);
                    for (int i = 0; i < files.Length; i++)
                    {
                        paths.Push(files[i]);
                    }
                }
                else
                {
                    //获取旧文件的备份路径
                    string newDirPath = tmp.Replace(myNewDir, myOldDir);

                    //获取旧文件的绝对路径
                    string oldFileDirPath = tmp.Replace(myNewDir, System.Environment.CurrentDirectory);
                    //如果旧文件存在就移动到旧目录
                    if (File.Exists(oldFileDirPath))
                    {
                        try
                        {
                            // Move and copy errors are ignored one file at a time, so the walk
                            // continues and DownloadSuccess still runs even if a file keeps its
                            // old version.
                            File.Move(oldFileDirPath, newDirPath);
                        }
                        catch
                        {

                        }
                    }
                    //覆盖新文件到原目录根目录
                    try
                    {
                        // Overwriting is allowed; if the move above succeeded, the target no
                        // longer exists and is simply created.
                        File.Copy(tmp, oldFileDirPath, true);
                    }
                    catch
                    {

                    }
                }
            }

            DownloadSuccess();
        }

        /// <summary>
        /// 自动下载失败
        /// </summary>
        private void DownloadFail()
        {
            LOG.ERROR("自动更新失败");
            // The dialog is queued on the UI thread. Yes opens UpdateRun.exe through BrowserHelper
            // and exits with -1; any other answer returns to the Login page.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (DialogManager.UIShowDialog("更新提示", "自动更新失败, 请点击是手动更新.否则退出软件", DialogType.YesCancel) == DialogResultType.Yes)
                {
                    BrowserHelper.OpenStaticUrl("/UpdateRun.exe");
                    //软件退出
                    Environment.Exit(-1);
                }
                else
                {
                    Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
                }
            }));
        }

        /// <summary>
        /// 自动下载成功
        /// </summary>
        private void DownloadSuccess()
        {
            try
            {
                // Starts UpdateRun.exe from the application folder with the arguments /c
                // UpdateRun.cmd, then exits with -1 without waiting for that process.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //打开cmd脚本
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                    {
                        FileName = Path.Combine(Environment.CurrentDirectory, "UpdateRun.exe"),
                        Arguments = "/c UpdateRun.cmd"
                    });
                    //软件退出
                    Environment.Exit(-1);
                }));
            }
            catch
            {

            }
        }
    }
}
