/*
 * Holds file utilities: recursive deletion, size lookup, SHA-1-checked synchronous download,
 * event-driven asynchronous download, and shortcut target resolution through the Windows Script
 * Host COM object. HttpDownload relies on Sha1Helper to decide whether an existing file can be
 * kept.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;

namespace bramerio
{
    using IWshRuntimeLibrary;
    using System.ComponentModel;

    public class FileHelper
    {
        public delegate void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e);
        public delegate void DownloadFileFinish(object sender, AsyncCompletedEventArgs e);

        /// <summary>
        /// Accepts either a directory or a file path: each file found is passed back into this
        /// method and lands in the else branch. Every failure is ignored, so one locked file leaves
        /// its parent directories in place.
        /// </summary>
        public static void DeleteAllFiles(string directory)
        {
            if (Directory.Exists(directory))
            {
                string[] dirs = Directory.GetDirectories(directory);
                foreach (string dir in dirs)
                {
                    DeleteAllFiles(dir);
                }
                string[] files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    DeleteAllFiles(file);
                }
                try
                {
                    Directory.Delete(directory);
                }
                catch
                {

                }
            }
            else
            {
                // delete file.
                try
                {
                    File.Delete(directory);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Returns 0 both for a missing file and for an empty one.
        /// </summary>
        public static long GetFileSize(string path)
        {
            if (!File.Exists(path))
            {
                return 0;
            }
            FileInfo info = new FileInfo(path);
            if (info == null)
            {
                return 0;
            }
            return info.Length;
        }


        /// <summary>
        /// Throws when any argument is blank. An existing file whose hash matches, ignoring case,
        /// is kept without downloading. Otherwise the file is deleted and fetched again
        /// synchronously, and network errors propagate. On a hash mismatch the method returns false
        /// but leaves the downloaded file on disk.
        /// </summary>
        public static bool HttpDownload(string url, string savePath, string sha1)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new Exception("Url不能为空!");
            }
            if (string.IsNullOrWhiteSpace(savePath))
            {
                throw new Exception("savePath不能为空!");
            }
            if (string.IsNullOrWhiteSpace(sha1))
            {
                throw new Exception("Sha1不能为空!");
            }
            if(File.Exists(savePath))
            {
                string currentSha1 = Sha1Helper.FileSha1(savePath);

                if (!string.IsNullOrWhiteSpace(currentSha1) && string.Equals(sha1, currentSha1, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }

                try
                {
                    File.Delete(savePath);
                }
                catch
                {

                }
            }
            using WebClient webclient = new WebClient();
            webclient.DownloadFile(url, savePath);
            string newSha1 = Sha1Helper.FileSha1(savePath);
            if (string.Equals(sha1, newSha1, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Both handlers are attached before the download starts, so no event is missed. The
        /// WebClient is returned so the caller can cancel it and is responsible for disposing it. A
        /// malformed url throws from the Uri constructor.
        /// </summary>
        public static WebClient AsyncHttpDownload(string url, string filename, DownloadProgressChanged downloadProgressChanged, DownloadFileFinish downloadFileFinish, object userToken = null)
        {
            WebClient webclient = new WebClient();
            if (downloadProgressChanged != null)
            {
                webclient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloadProgressChanged);
            }
            if (downloadFileFinish != null)
            {
                webclient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadFileFinish);
            }
            webclient.DownloadFileAsync(new Uri(url), filename, userToken);
            return webclient;
        }

        /// <summary>
        /// Returns an empty string when the link file is missing or the COM call fails;
        /// GetAPPsItemModel treats that as unresolvable.
        /// </summary>
        public static string GetLinkFileRealPath(string link)
        {
            try
            {
                if (!File.Exists(link))
                {
                    return "";
                }
                WshShell shell = new WshShell();//实例化WshShell对象
                object oo = shell.CreateShortcut(link);
                IWshShortcut shortcut = (IWshShortcut)oo;
                return shortcut.TargetPath;
            }
            catch
            {
                return "";
            }
        }
    }
}
