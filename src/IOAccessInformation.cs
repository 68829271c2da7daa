using System;
using System.IO;
using System.Linq;
using Garnetra.SmartClient.Infrastructure.Framework;

namespace Garnetra.SmartClient.Business.Navigation
{
    /// <summary>
    /// Responsible for checking the possibility of reading, writing and deleting items at the database.
    /// </summary>
    class IOAccessInformation
    {
        /// <summary>
        /// Checks if the database is readonly or not.
        /// </summary>
        /// <returns>
        /// If the database is readonly, returns true, otherwise it returns false.
        /// </returns>
        public static bool CheckReadonly(System.IO.FileInfo fileinfo)
        {
            // Only the file's own read-only attribute is checked; folder and share permissions are
            // left to AccessToFolderSimple.
            if (fileinfo.IsReadOnly)
            {
                // The user is told here, so callers only need to stop opening the database when
                // true is returned.
                Infrastructure.Framework.GarnetraMessageBox.Show("Database file is readonly. Unable to open. ",
                                                            System.Windows.Forms.MessageBoxButtons.OK,
                                                            System.Windows.Forms.MessageBoxIcon.None);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Determines whether the user has permission to create/save a file to the folder.
        /// </summary>
        /// <returns>
        /// Creates a "Garnetra.test" file in the folder of the given file and deletes it again.
        /// If this succeeds, returns true. Otherwise a pop-up informs the user and false is returned.
        /// </returns>
        public static Boolean AccessToFolderSimple(FileInfo fileinfo)
        {
            // Only the folder is probed, so this works even when the database file itself does not
            // exist yet.
            string dir = Path.GetDirectoryName(fileinfo.FullName);
            
            var tempfilepath = String.Format("{0}\\{1}", dir, "Garnetra.test");
            try
            {
                // A probe file left behind by an earlier failed run is removed first, so it cannot
                // make creation fail.
                if (File.Exists(tempfilepath))
                {
                    File.Delete(tempfilepath);                 
                }
                using (StreamWriter sw = new StreamWriter(tempfilepath))
                {
                    sw.WriteLine("Hej");
                }
                // Deleting is part of the test, since a folder that allows creating but not
                // deleting files still counts as no access.
                File.Delete(tempfilepath);
            }
            catch (UnauthorizedAccessException)
            {
                // Permission failures get a specific message; every other failure shows the raw
                // exception text.
                GarnetraMessageBox.Show(String.Format("You don't have permission to create/delete a file in the folder: {0}. \nContact the administrator to obtain permission", dir), 
                                           System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.None);
                return false;
            }
            catch (Exception e)
            {
                GarnetraMessageBox.Show(e.Message,
                                            System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.None);
                return false;
            }
            return true;
        }

        private static bool IsUncDrive(string path)
        {
            Uri uri;
            // Relative or malformed paths cannot be UNC paths, so a failed parse simply means
            // false.
            if (!Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                return false;
            }

            return uri.IsUnc;
        }

        /// <summary>
        ///     Checks whether the file is located on a network drive or a UNC path.
        /// </summary>
        public static bool IsOnNetworkDrive(FileInfo projectFile)
        {
            var allDrives = System.IO.DriveInfo.GetDrives();
            // The drive root must match exactly, so a UNC path finds no drive here and relies on
            // IsUncDrive.
            var sel = allDrives.FirstOrDefault(s => s.Name == Path.GetPathRoot(projectFile.FullName));

            if ((sel != null && sel.DriveType == System.IO.DriveType.Network) || IsUncDrive(projectFile.FullName))
            {
                return true;
            }
            return false;
        } 
    }
}
