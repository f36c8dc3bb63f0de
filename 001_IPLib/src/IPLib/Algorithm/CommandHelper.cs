/*
 * Runs an executable with arguments, with no shell and no window, and redirects both its standard
 * output and its standard error. It waits for the process to exit and returns the standard output
 * with surrounding line breaks trimmed.
 */
using System;
using System.Diagnostics;

namespace IPLib
{
    public class CommandHelper
    {
        /// <summary>
        /// 运行CMD命令
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="args"></param>
        public static String Command(String filename, String args)
        {
            using Process process = new Process();
            process.StartInfo.FileName = filename;
            process.StartInfo.Arguments = args;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.Start();

            //同时读取错误输出，避免子进程写满错误输出管道后阻塞
            var error = process.StandardError.ReadToEndAsync();
            // Standard output is read synchronously while error output drains through the task
            // started just above. Leading and trailing CR and LF are stripped, so "RUNNING\r\n"
            // comes back as "RUNNING".
            var msg = process.StandardOutput.ReadToEnd();
            if (!String.IsNullOrWhiteSpace(msg))
            {
                msg = msg.Trim('\r', '\n');
            }

            var errorMsg = error.Result;
            if (!String.IsNullOrWhiteSpace(errorMsg))
            {
                errorMsg = errorMsg.Trim('\r', '\n');
            }

            // Both streams have been read to their end by this point, so waiting for exit cannot
            // hang on a full pipe.
            process.WaitForExit();
            return msg;
        }
    }
}
