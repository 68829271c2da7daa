/*
 * Builds and maintains the recent-databases entries of the application menu, then checks in the
 * background which of those files still exist. Execute reads the recent list from the user
 * settings and builds disabled labels for every entry. It then verifies each path: local ones at
 * once, network ones on a worker task whose result is handled back on the calling synchronization
 * context. Each result updates the shared Databases list and rebuilds the menu with enabled,
 * coloured labels. Clicking a label opens that database, and clicking its hover icon removes it
 * from the recent list and starts Execute again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.Ribbon;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Garnetra.SmartClient.Business.Navigation.Model
{
    internal class RecentlyController
    {
        #region fields
        readonly BarButtonItem BarButtonItemOpenDatabase;
        /// <summary>
        /// Called with the message to show; a true result means other windows block opening and
        /// LabelClick stops there.
        /// </summary>
        readonly Func<string, bool> CheckForOpenWindows;
        readonly WorkItem WorkItem;
        readonly ProjectController ProjectController;
        #endregion

        #region ctor
        public RecentlyController(Func<string, bool> checkForOpenWindows, BarButtonItem barButtonItemOpenDatabase, WorkItem workItem, ProjectController projectController)
        {
            CheckForOpenWindows = checkForOpenWindows;
            BarButtonItemOpenDatabase = barButtonItemOpenDatabase;
            WorkItem = workItem;
            ProjectController = projectController;
        }
        #endregion

        /// <summary>
        /// Shared by Execute and HandleResult; Execute replaces it, so results from an earlier run
        /// update entries of the new list.
        /// </summary>
        List<DatabaseInfo> Databases;
        /// <summary>
        /// Returns the tooltips
        /// </summary>
        public List<string> Execute()
        {
            // Every entry starts as Found so the first build lists all of them before any file
            // check has run.
            List<string> databases = NavigationUserSettings.Instance.RecentlyOpenedDatabases.ToList();
            Databases = new List<DatabaseInfo>();
            foreach (string database in databases)
            {
                Databases.Add(new DatabaseInfo(database, DatabaseStatus.Found));
            }
            List<AppMenuFileLabel> labels = RebuildMenu(Databases, true);
            HandleThreads(labels);
            // RebuildMenu adds entries last to first, so reversing restores the settings order for
            // the returned tooltips.
            labels.Reverse();
            return labels.Select(x => x.ToolTip).ToList();
        }

        List<AppMenuFileLabel> RebuildMenu(List<DatabaseInfo> databases, bool firstCall)
        {
            // Handlers are detached before the site is cleared, because every verification result
            // rebuilds the whole menu.
            foreach (AppMenuFileLabel ml in WorkItem.UIExtensionSites["RecentProjects"])
            {
                ml.LabelClick -= LabelClick;
            }
            WorkItem.UIExtensionSites["RecentProjects"].Clear();

            var list = new List<AppMenuFileLabel>();
            // Entries whose folder exists but whose file is gone are dropped from the menu, though
            // they stay in the settings.
            var options = databases.Where(x => x.Status != DatabaseStatus.Delete).ToList();
            // Counts down so the entry with the highest number is added first; with 3 entries the
            // labels are added as 3, 2, 1.
            for (int i = options.Count; i > 0; i--)
            {
                // Numbers below 10 get an ampersand so that digit becomes the keyboard mnemonic,
                // for example 3 gives "&3"; from 11 on there is none.
                string label = i < 10 ? "&" + i : i.ToString(CultureInfo.InvariantCulture);
                if (i == 10)
                {
                    /* so the number doesn't become 10, 9 etc but 1, 2 etc for the first digit and hidden 0 for the last digit*/
                    label = "1&0";
                }

                var database = options[i - 1];
                AppMenuFileLabel fileLabel = new AppMenuFileLabel { ToolTip = database.Database, ToolTipIconType = ToolTipIconType.WindLogo, AutoHeight = true, Dock = DockStyle.Top, Caption = label };
                // On the first build the file checks have not run yet, so labels stay disabled and
                // their Tag is not set.
                if (firstCall)
                {
                    fileLabel.Enabled = false;
                    fileLabel.Text = Path.GetFileName(database.Database);
                }
                else
                {
                    fileLabel.Enabled = true;
                    fileLabel.Text = Path.GetFileName(database.Database);
                    // Delete entries were filtered out above, so only Found and Unknown reach this
                    // switch; the Tag holds whether the file was found.
                    switch (database.Status)
                    {
                        case DatabaseStatus.Found:
                            // Black here, while missing entries get DarkGray.
                            fileLabel.Appearance.ForeColor = Color.Black;
                            fileLabel.Tag = true;
                            break;
                        case DatabaseStatus.Unknown:
                            fileLabel.Appearance.ForeColor = Color.DarkGray;
                            fileLabel.Tag = false;
                            break;
                    }
                }
                fileLabel.LabelClick += LabelClick;
                fileLabel.LabelImageClick += FileLabelOnLabelImageClick;
                fileLabel.MouseEnter += FileLabelOnMouseEnter;
                fileLabel.MouseLeave += FileLabelOnMouseLeave;
                WorkItem.UIExtensionSites["RecentProjects"].Add(fileLabel);
                list.Add(fileLabel);
            }
            return list;
        }

        void LabelClick(object sender, EventArgs e)
        {
            // This check comes first, so nothing else is closed or opened while other windows
            // block it.
            if (CheckForOpenWindows("Please close all open menus before opening another database."))
                return;

            //CheckForOpenWindows wont stop us from being able so select openproject
            if (BarButtonItemOpenDatabase.Enabled)
            {
                AppMenuFileLabel fileLabel = sender as AppMenuFileLabel;
                if (fileLabel != null)
                {
                    // Closes the application menu that hosts the label before the database opens.
                    AppMenuForm am = fileLabel.TopLevelControl as AppMenuForm;
                    if (am != null)
                        am.Close();

                    // Labels are enabled only after a rebuild that set the Tag, so a clickable
                    // label holds a bool here.
                    bool exists = (bool)fileLabel.Tag;
                    if (!exists)
                    {
                        GarnetraMessageBox.Show("The database file was not located in the specified folder", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    ProjectController.OpenProject(fileLabel.ToolTip, false);
                    RibbonControl ribcon = (RibbonControl)WorkItem.RootWorkItem.Items["MainRibbonControl"];
                    ribcon.DeactivateKeyboardNavigation();
                }
            }
            else GarnetraMessageBox.Show("You cannot open another Database at this time");
        }

        void FileLabelOnLabelImageClick(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            //delete
            AppMenuFileLabel fileLabel = sender as AppMenuFileLabel;
            if (fileLabel != null)
            {
                // The database that is open now cannot be removed from the list.
                if (WorkAreaServiceClient.Service.CurrentProject == null || WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName != fileLabel.ToolTip)
                {
                    if (NavigationUserSettings.Instance.RecentlyOpenedDatabases.Contains(fileLabel.ToolTip))
                    {
                        NavigationUserSettings.Instance.RecentlyOpenedDatabases.Remove(fileLabel.ToolTip);
                        // Rebuilds the menu and checks every file again, starting with disabled
                        // labels.
                        Execute();
                    }
                }
            }
            // Set in every case, including when nothing is removed.
            cancelEventArgs.Cancel = true;
        }

        static void FileLabelOnMouseLeave(object sender, EventArgs e)
        {
            AppMenuFileLabel fileLabel = sender as AppMenuFileLabel;
            if (fileLabel != null)
                fileLabel.Image = null;
        }

        /// <summary>
        /// The delete icon shows only while the pointer is over the label, and clicking it calls
        /// FileLabelOnLabelImageClick.
        /// </summary>
        static void FileLabelOnMouseEnter(object sender, EventArgs e)
        {
            AppMenuFileLabel fileLabel = sender as AppMenuFileLabel;
            if (fileLabel != null)
                fileLabel.Image = Resource.Delete_16;
        }
        void HandleThreads(List<AppMenuFileLabel> labels)
        {
            foreach (var label in labels)
            {
                var fileInfo = new FileInfo(label.ToolTip);
                if (IOAccessInformation.IsOnNetworkDrive(fileInfo))
                {
                    // A network path may block for a long time, so its check runs on a worker
                    // task; the continuation runs HandleResult on the context that called Execute.
                    Task<Result> task = Task<Result>.Factory.StartNew(() => VerifyLabel(label));
                    task.ContinueWith(t => HandleResult(t.Result), TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    HandleResult(VerifyLabel(label));
                }
            }
        }

        void HandleResult(Result result)
        {
            // Single needs exactly one entry with this path; a path listed twice in the settings
            // makes it throw.
            var database = Databases.Single(x => x.Database == result.Label.ToolTip);
            database.Status = result.Status;
            // Each result rebuilds the full menu, so n entries lead to n rebuilds after the first
            // one.
            RebuildMenu(Databases, false);
            result.Label.Refresh();
        }

        class Result
        {
            public AppMenuFileLabel Label { get; set; }
            public DatabaseStatus Status { get; set; }
        }

        Result VerifyLabel(AppMenuFileLabel label)
        {
            string path = label.ToolTip;
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                return new Result { Status = DatabaseStatus.Found, Label = label };
            }
            // The folder is there but the file is not, so the entry is taken off the menu; if the
            // folder is missing too, for example on an unreachable drive, the entry stays grey as
            // Unknown.
            if (fileInfo.Directory.Exists)
            {
                return new Result { Status = DatabaseStatus.Delete, Label = label };
            }
            return new Result { Status = DatabaseStatus.Unknown, Label = label };
        }

        /// <summary>
        /// Verify that a path is valid and that the file exist.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        public bool VerifyFileExists(string database)
        {
            var fileinfo = new FileInfo(database);
            if (!IOAccessInformation.IsOnNetworkDrive(fileinfo))
            {
                return fileinfo.Exists;
            }
            // Network paths get at most 500 ms; if the check has not finished by then the method
            // returns false and the task keeps running on its own.
            Task<bool> task = new Task<bool>(() => fileinfo.Exists);
            task.Start();
            task.Wait(500);
            return task.IsCompleted && task.Result;
        }

        class DatabaseInfo
        {
            public DatabaseInfo(string database, DatabaseStatus status)
            {
                Database = database;
                Status = status;
            }
            public string Database { get; private set; }
            public DatabaseStatus Status { get; set; }
        }

        /// <summary>
        /// Found shows black and can be opened, Unknown shows grey and reports a missing file on
        /// click, Delete is hidden.
        /// </summary>
        enum DatabaseStatus
        {
            Found,
            Unknown,
            Delete
        }
    }
}
