// Stand-in for UpdateRun.exe, the product's updater, which can't be had. Once an update's files are copied over its
// folder, the client starts "UpdateRun.exe /c UpdateRun.cmd" and exits (UpdateViewModel.DownloadSuccess). This one
// runs the script named after /c through the command processor, without a window, and ends; the script that the
// update package carries does the rest.
using System;
using System.Diagnostics;

namespace UpdateRun
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int c = Array.IndexOf(args, "/c");
            if (c < 0 || c + 1 >= args.Length)
                return 1;
            Process.Start(new ProcessStartInfo("cmd.exe", "/c \"" + args[c + 1] + "\"") { UseShellExecute = false, CreateNoWindow = true });
            return 0;
        }
    }
}
