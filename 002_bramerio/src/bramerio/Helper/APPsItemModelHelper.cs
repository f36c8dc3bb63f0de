/*
 * Builds an AppItemModel from a chosen program path. A .lnk shortcut is first resolved to its
 * target through FileHelper, and a PNG of the target's icon is written under the Exes folder of
 * the current directory. The target's folder is then scanned for more .exe and .lnk names.
 * NickName comes from the path as given, while Name and Path come from the resolved target.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace bramerio
{
    public class APPsItemModelHelper
    {
        /// <summary>
        /// 获取入口软件bean
        /// </summary>
        /// <param name="path">入口软件全路径</param>
        /// <returns></returns>
        public static AppItemModel GetAPPsItemModel(string path)
        {
            string temp = path;
            FileInfo fileInfo = new FileInfo(path);
            // The extension test is case-sensitive, so a shortcut ending in .LNK is treated as a
            // direct target.
            if (fileInfo.Extension == ".lnk")
            {
                temp = FileHelper.GetLinkFileRealPath(path);
                //快捷方式的目标无法解析
                if (string.IsNullOrEmpty(temp))
                {
                    return null;
                }
            }

            AppItemModel model = new AppItemModel();
            model.NickName = Path.GetFileNameWithoutExtension(path);
            model.Name = Path.GetFileNameWithoutExtension(temp);
            model.Path = Path.GetDirectoryName(temp);
            model.Icon = "";

            if (string.IsNullOrWhiteSpace(model.Icon))
            {
                model.Icon = model.Name;
            }
            try
            {
                // The PNG is named after the target's file name, because Icon falls back to Name.
                string filePath = Environment.CurrentDirectory + "\\Exes\\" + model.Icon + ".png";
                ProgramHelper.FatchIcon(temp, filePath);
            }
            catch
            {

            }


            model.ExcessAPPs = GetExFiles(model.Path, 1);
            return model;
        }

        /// <summary>
        /// Layer 1 is the target folder, its subfolders are layer 2 and theirs are layer 3; a call
        /// at layer 4, or on a path ending in Update, returns empty. Names are kept without
        /// extensions and duplicates are kept. An unreadable folder throws out to the caller,
        /// because nothing here catches it.
        /// </summary>
        private static string[] GetExFiles(string directoryName, int layer)
        {
            if (directoryName.EndsWith("Update") || layer > 3)
            {
                return new string[] { };
            }
            List<string> files = new List<string>();

            string[] names = Directory.GetFiles(directoryName);
            foreach (string name in names)
            {
                if (name.EndsWith(".exe") || name.EndsWith(".lnk"))
                {
                    files.Add(Path.GetFileNameWithoutExtension(name));
                }
            }

            string[] dirs = Directory.GetDirectories(directoryName);
            foreach (string dir in dirs)
            {
                files.AddRange(GetExFiles(dir, layer + 1));
            }
            return files.ToArray();
        }
    }
}
