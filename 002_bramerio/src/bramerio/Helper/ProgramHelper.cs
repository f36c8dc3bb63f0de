/*
 * Extracts an executable's icons through the Win32 PrivateExtractIcons API and saves the first
 * usable one as a PNG. It creates the target directory first and swallows every failure, so the
 * caller only sees whether the PNG file appears.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing.Imaging;
using System;

namespace bramerio
{
    public class ProgramHelper
    {
        [DllImport("User32.dll")]
        public static extern int PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, IntPtr[] phicon, int[] piconid, int nIcons, int flags);
        [DllImport("User32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        public static void FatchIcon(string filePath, string savePath)
        {
            try
            {
                string directory = Path.GetDirectoryName(savePath);
                if(!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                int tempId;
                // Called with null buffers and zero icons, the function returns how many icons the
                // file holds, which sizes the arrays for the second call.
                int count = PrivateExtractIcons(filePath, 0, 0, 0, null, null, 0, 0);  // 本程序共有多少个图标
                IntPtr[] bIcons = new IntPtr[count];  // 用来保存图标数据
                int[] iId = new int[count];  // 保存图标ID
                // The second call asks for 256 by 256 images and returns how many handles it
                // filled; with zero icons the loop saves nothing.
                tempId = PrivateExtractIcons(filePath, 0, 256, 256, bIcons, iId, count, 0);

                for (int i = 0; i < tempId; i++)
                {
                    if (bIcons[i] != IntPtr.Zero)
                    {
                        using (Icon icon = Icon.FromHandle(bIcons[i]))
                        using (Bitmap bitmap = icon.ToBitmap())
                        {
                            bitmap.Save(savePath, ImageFormat.Png);
                        }

                        break;
                    }
                }
                //释放提取出的全部图标
                foreach (IntPtr hIcon in bIcons)
                {
                    DestroyIcon(hIcon);
                }
            }
            catch
            {
            }

        }
    }
}
