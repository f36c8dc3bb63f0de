using System;
using System.Runtime.InteropServices;

namespace bramerio
{
    /// <summary>
    /// 按标题显示或隐藏窗口
    /// </summary>
    public static class WindowUtil
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 还原并激活窗口
        /// </summary>
        public static void Normal(string title)
        {
            IntPtr hWnd = FindWindow(null, title);
            if (hWnd != IntPtr.Zero)
            {
                ShowWindow(hWnd, WMMessageUtil.SW_RESTORE);
                SetForegroundWindow(hWnd);
            }
        }

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public static void Hide(string title)
        {
            IntPtr hWnd = FindWindow(null, title);
            if (hWnd != IntPtr.Zero)
            {
                ShowWindow(hWnd, WMMessageUtil.SW_HIDE);
            }
        }
    }
}
