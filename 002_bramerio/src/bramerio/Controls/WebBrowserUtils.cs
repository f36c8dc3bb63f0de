using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// WebBrowser 控件的辅助操作
    /// </summary>
    public static class WebBrowserUtils
    {
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// 取得底层的 IWebBrowser2 对象
        /// </summary>
        internal static object ActiveX(WebBrowser webBrowser)
        {
            FieldInfo field = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            return field?.GetValue(webBrowser);
        }

        /// <summary>
        /// 不显示脚本错误
        /// </summary>
        public static void SuppressScriptErrors(WebBrowser webBrowser, bool hide)
        {
            object activeX = ActiveX(webBrowser);
            activeX?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, activeX, new object[] { hide });
        }

        /// <summary>
        /// 释放工作集内存
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// 隐藏页面滚动条
        /// </summary>
        public static void HiddenScroll(WebBrowser webBrowser)
        {
            dynamic document = webBrowser.Document;
            if (document?.body != null)
            {
                document.body.style.overflow = "hidden";
            }
        }
    }

    /// <summary>
    /// 按系统DPI缩放 WebBrowser 的页面
    /// </summary>
    public static class WebBrowserZoomInvoker
    {
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        public static void SetDIPScale(WebBrowser webBrowser)
        {
            object activeX = WebBrowserUtils.ActiveX(webBrowser);
            if (activeX == null)
            {
                return;
            }
            int zoom = GetDpi() * 100 / 96;
            activeX.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, activeX,
                new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, zoom, IntPtr.Zero });
        }

        private static int GetDpi()
        {
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)graphics.DpiX;
            }
        }
    }
}
