/*
 * Shows a multi-select open dialog and returns the chosen paths, or an empty array on cancel or on
 * any exception.
 */
using System;
using System.Windows.Forms;

namespace bramerio
{
    public class ChoiceFileDialogHelper
    {
        /// <summary>
        /// Only the first call in the process starts in the common Start Menu programs folder;
        /// later calls leave InitialDirectory unset.
        /// </summary>
        private static bool bFrist = true;
        public static string[] GetFileNames(string title, string filter)
        {
            try
            {
                using OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = title;
                openFileDialog.Filter = filter;
                openFileDialog.FileName = string.Empty;
                if (bFrist)
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                    bFrist = false;
                }
                openFileDialog.FilterIndex = 1;
                openFileDialog.Multiselect = true;
                openFileDialog.RestoreDirectory = false;
                // With DereferenceLinks off, picked shortcuts come back as .lnk paths rather than
                // their targets, which lets GetAPPsItemModel resolve them itself and keep the
                // shortcut name as NickName.
                openFileDialog.DereferenceLinks = false;
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return new string[] { };
                }
                return openFileDialog.FileNames;
            }
            catch
            {
                return new string[] { };
            }
        }
    }
}
