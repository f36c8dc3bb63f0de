/*
 * Opens a URL through the shell, skipping blank input and one fixed site address, with
 * explorer.exe as a fallback.
 */
using System;
using System.Diagnostics;


namespace bramerio
{
    class BrowserHelper
    {
        public static void OpenStaticUrl(string url)
        {
            if (String.IsNullOrWhiteSpace(url))
            {
                return;
            }

            // The input is lowercased first, so any letter case matches, with or without the
            // trailing slash.
            if (url.ToLower() == "http://www.renrelix.fun" || url.ToLower() == "http://www.renrelix.fun/")
            {
                return;
            }

            try
            {
                Process.Start(url);
            }
            catch
            {
                try
                {
                    Process.Start("explorer.exe", url);
                }
                catch
                {
                }
            }
        }
    }
}
