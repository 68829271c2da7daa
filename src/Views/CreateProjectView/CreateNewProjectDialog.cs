/*
 * Asks for the path of a new database file through a save dialog and exposes the chosen path and
 * derived project name as static properties, read by the caller after an OK result. The two entry
 * points share one FileOk handler and differ only in the path they forbid. The handler appends
 * ".nfdb" when it is missing, refuses the forbidden path, and asks before replacing an existing
 * file. The folder of the last accepted file is remembered for later calls within the process.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.Model;

namespace Garnetra.SmartClient.Business.Navigation.Views.CreateProjectView
{
    internal class CreateNewProjectDialog
    {
        /// <summary>
        /// Starts as a subfolder of the user's Personal folder and is replaced by the folder of
        /// each accepted file.
        /// </summary>
        private static string databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PVTsim");

        /// <summary>
        /// Only set on an OK result, so after a Cancel it still holds the previous choice.
        /// </summary>
        internal static string FileName { get; private set; }

        internal static string ProjectName { get; private set; }

        /// <summary>
        /// Static because the FileOk handler has no other way to see it; each entry point sets it
        /// before showing the dialog.
        /// </summary>
        private static string FileNotAllowed;

        internal static DialogResult ShowDialogWithFileCheck(string filenotAllowed, string defaultPath, string defaultFilename)
        {
            FileNotAllowed = filenotAllowed;
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileOk += SaveFileDialogFileOk;
            saveFileDialog.Title = "Enter filename and location of the new PVTsim Nova Database";
            saveFileDialog.Filter = "PVTsim Database File (*.nfdb)|*.nfdb";
            saveFileDialog.InitialDirectory = databasePath;
            // The built-in prompt is turned off because the handler asks its own question about
            // the name with ".nfdb" appended.
            saveFileDialog.OverwritePrompt = false;
            if (!string.IsNullOrEmpty(defaultFilename)) saveFileDialog.FileName = defaultFilename;
            // A given defaultPath overrides the remembered databasePath.
            if (!string.IsNullOrEmpty(defaultPath)) saveFileDialog.InitialDirectory = defaultPath;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The extension check ignores case: "C:\Data\proj" becomes "C:\Data\proj.nfdb",
                // "proj.NFDB" is kept as it is, and "proj.db" becomes "proj.db.nfdb".
                var filePath = Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName),
                    Path.GetFileName(saveFileDialog.FileName) + (string.Equals(Path.GetExtension(saveFileDialog.FileName), ".nfdb", StringComparison.OrdinalIgnoreCase) ? "" : ".nfdb"));
                databasePath = Path.GetDirectoryName(filePath);
                FileName = filePath;
              // For "C:\Data\proj.nfdb" this gives "proj".
              ProjectName = Path.GetFileNameWithoutExtension(FileName);
                if (string.IsNullOrEmpty(filePath))
                {
                    GarnetraMessageBox.Show("You have to enter a Database file");
                    return DialogResult.Cancel;
                }
                return DialogResult.OK;
            }

            return DialogResult.Cancel;
        }

        private static void SaveFileDialogFileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var saveFileDialog = sender as SaveFileDialog;
            var fileInfo = new FileInfo(saveFileDialog.FileName + (string.Equals(Path.GetExtension(saveFileDialog.FileName), ".nfdb", StringComparison.OrdinalIgnoreCase) ? "" : ".nfdb"));
            // The compare ignores case and sees the path as it will be used, with ".nfdb" appended.
            if (string.Equals(fileInfo.FullName, FileNotAllowed, StringComparison.OrdinalIgnoreCase))
            {
                GarnetraMessageBox.Show(string.Format("New database file same as the one that needs updating.{0}Cannot proceed.", Environment.NewLine));
                // Setting Cancel in FileOk keeps the dialog open so the user can pick another
                // name.
                e.Cancel = true;
                return;
            }

            // A name that does not exist yet is accepted without asking.
            if (!fileInfo.Exists) return;

            // Choosing Cancel in the message box sends the user back to the dialog; OK lets the
            // dialog close and the file will be replaced.
            if (GarnetraMessageBox.Show(string.Format("\"{0}\" already exists.{1}Do you want to replace it?", fileInfo.Name, Environment.NewLine), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Both parameters are optional; defaultPath falls back to the remembered folder, and
        /// defaultFilename to an empty name box.
        /// </summary>
        internal static DialogResult ShowDialog(string defaultPath = null, string defaultFilename = null)
        {
            // This variant has no not-allowed file; overwriting is confirmed in SaveFileDialogFileOk,
            // which sees the name with ".nfdb" appended.
            FileNotAllowed = null;
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileOk += SaveFileDialogFileOk;
            saveFileDialog.Title = "Enter filename and location of the new PVTsim Nova Database";
            saveFileDialog.Filter = "PVTsim Database File (*.nfdb)|*.nfdb";
            saveFileDialog.InitialDirectory = databasePath;
            saveFileDialog.OverwritePrompt = false;
            if (!string.IsNullOrEmpty(defaultFilename)) saveFileDialog.FileName = defaultFilename;
            if (!string.IsNullOrEmpty(defaultPath)) saveFileDialog.InitialDirectory = defaultPath;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var filePath = Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName),
                    Path.GetFileName(saveFileDialog.FileName) + (string.Equals(Path.GetExtension(saveFileDialog.FileName), ".nfdb", StringComparison.OrdinalIgnoreCase) ? "" : ".nfdb"));
                databasePath = Path.GetDirectoryName(filePath);
                FileName = filePath;
                // As in ShowDialogWithFileCheck, the project name is the file name without its
                // ".nfdb" extension.
                ProjectName = Path.GetFileNameWithoutExtension(FileName);
                if (string.IsNullOrEmpty(filePath))
                {
                    GarnetraMessageBox.Show("You have to enter a Database file");
                    return DialogResult.Cancel;
                }
                return DialogResult.OK;
            }

            return DialogResult.Cancel;
        }
    }
}
