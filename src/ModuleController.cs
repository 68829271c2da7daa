/*
 * Runs the navigation module's startup and then serves its commands and events. Run builds a
 * ProjectController owned by the main window, adds application-menu buttons and keyboard shortcuts
 * bound to command names, and docks the fluid info bar and the output explorer. It then schedules
 * a delayed automatic database load. After startup, CompositeUI routes commands and event-broker
 * topics to the public handlers, which open or create databases, open spreadsheet, plot and text
 * outputs, show dock panels and keep the window title current. Several fields are shared across
 * the class: projectController, progressForm, the dock panel fields and databaseToAutoLoad. A
 * polling timer tracks which process owns the foreground window, so focus can return to the last
 * form of this process when the main window is reactivated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Garnetra.GenericPvtPack.DataStructures.Pure;
using Garnetra.SmartClient.Business.Navigation.Constants;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Views.CreateProjectView;
using Garnetra.SmartClient.Business.Navigation.Views.MDIChildsExplorer;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidRepository.Interface.Repository;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Services;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Plots.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.ViewLevel.Export;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Services;
using Garnetra.SmartClient.Foundational.Spreads.Interface.Model;
using Garnetra.SmartClient.Foundational.UI;
using Garnetra.SmartClient.Foundational.UI.Forms;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Constants;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Converters;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents;
using Garnetra.SmartClient.Infrastructure.Framework.Model;
using Garnetra.SmartClient.Infrastructure.Framework.Model.UnitValues;
using Garnetra.SmartClient.Utility.Common.General;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using CABDevExpress;
using CABDevExpress.SmartPartInfos;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Controls;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using ContainerControl = DevExpress.XtraBars.Docking.ContainerControl;

namespace Garnetra.SmartClient.Business.Navigation
{
    /// <summary>
    /// CompositeUI calls Run once; the CommandHandler and EventSubscription attributes wire the
    /// public methods below to named commands and broker topics, so those methods expect the fields
    /// that Run and its helpers set.
    /// </summary>
    internal class ModuleController : WorkItemController
    {
        private string customProgressText = string.Empty;
        /// <summary>
        /// Created in AddViews but not shown there; ShowFluidExplorer docks it the first time it is
        /// called.
        /// </summary>
        FluidsExplorer fluidExplorerView;
        /// <summary>
        /// The main window, found from the ribbon's form; several handlers look it up again before
        /// using it.
        /// </summary>
        private Form shell;
        Model.ProjectController projectController;
        private BarButtonItem barButtonItemOpenDatabase;
        private BarButtonItem barButtonItemNewProject;
        /// <summary>
        /// Stays null until ShowFluidExplorer first docks the explorer, so it doubles as the
        /// "already docked" flag.
        /// </summary>
        private DockPanel fluidsViewPanel;
        private DockPanel outputExplorerViewPanel;
        private DockPanel calculationInfoBarViewPanel;
        private OutputExplorer outputExplorerView;
        /// <summary>
        /// False until the first OutputShown event, so the output explorer panel is revealed
        /// automatically only once.
        /// </summary>
        private bool anyOutputShown;

        /// <summary>
        /// The order matters: SetupRecentlyOpenedDatabases needs barButtonItemOpenDatabase from
        /// ExtendMenu and TheDataBase from AddViews, so it runs after both.
        /// </summary>
        public override void Run()
        {
            // Subscribes to network availability changes before anything else is set up.
            PrepareNetworkCheck();

            // Setup ProjectController, with the shell as owner of its dialogs
            shell = ((RibbonControl)WorkItem.RootWorkItem.Items["MainRibbonControl"]).FindForm();
            // The lambda lets the controller rebuild the recent-databases menu, forwarding its
            // auto-load flag. CreateProgressForm and CloseProgressForm are passed as the factory
            // and closer, so the controller and OnUpdateRibbonProgressBar share the same
            // progressForm field.
            projectController = new Model.ProjectController(shell,
                autoLoadFirstProject =>
                {
                    SetupRecentlyOpenedDatabases(autoLoadFirstProject);
                },
                CreateProgressForm,
                CloseProgressForm);

            AddServices();
            ExtendMenu();
            AddViews();

            // Passing true permits an automatic load: the start-up database first, then the demo
            // database or the first recent database not yet open.
            SetupRecentlyOpenedDatabases(true);

            // databaseToAutoLoad is only set by LoadDatabaseDelayed, so an empty value means the
            // call above scheduled nothing; the controller's demo database is the last fallback,
            // and a null result loads nothing.
            if (String.IsNullOrEmpty(databaseToAutoLoad))
            {
                var demoDatabase = projectController.GetDemodatabaseFileInfo();
                if (demoDatabase != null)
                {
                    LoadDatabaseDelayed(demoDatabase.FullName);
                }
            }
        }


        private void AddServices()
        {
        }

        /// <summary>
        /// Each button is added to the "ApplicationMenu" extension site and bound with AddInvoker
        /// to a command on ItemClick, so a click runs the matching [CommandHandler] method. The
        /// buttons use Ids 987 down to 981 in menu order.
        /// </summary>
        private void ExtendMenu()
        {
            barButtonItemOpenDatabase = new BarButtonItem
                                            {
                                                Caption = "Open PVTsim Nova Database...",
                                                Description = "Open an existing PVTsim Nova Database",
                                                ItemShortcut = new BarShortcut(Shortcut.CtrlO),
                                                Glyph = Resource.openProject_32,
                                                LargeGlyph = Resource.openProject_32,
                                                Id = 987
                                            };
            // The super tip shows the caption with its shortcut text, followed by the description.
            barButtonItemOpenDatabase.SetSuperTip(
            barButtonItemOpenDatabase.Caption + " (Ctrl + O)",
            barButtonItemOpenDatabase.Description);
            WorkItem.UIExtensionSites["ApplicationMenu"].Add(barButtonItemOpenDatabase);
            WorkItem.Commands[CommandNames.OpenProject].AddInvoker(barButtonItemOpenDatabase, "ItemClick");
            // Ctrl+O calls OnOpenProject directly, so the keyboard path goes through the same
            // open-window check as the menu command.
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.O | Keys.Control, () => OnOpenProject(this, EventArgs.Empty));

            barButtonItemNewProject = new BarButtonItem
                                          {
                                              Caption = "Create New Database",
                                              ItemShortcut = new BarShortcut(Shortcut.CtrlB),
                                              Description = "Create a new empty PVTsim Nova Database",
                                              Glyph = Resource.newDatabase_32,
                                              LargeGlyph = Resource.newDatabase_32,
                                              Id = 986 
                                          };
            barButtonItemNewProject.SetSuperTip(
            barButtonItemNewProject.Caption + " (Ctrl + B)",
            barButtonItemNewProject.Description);
            WorkItem.UIExtensionSites["ApplicationMenu"].Add(barButtonItemNewProject);
            WorkItem.Commands[CommandNames.CreateNewProject].AddInvoker(barButtonItemNewProject, "ItemClick");
            // Ctrl+B goes straight to CreateNewProject, which does its own open-window check.
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.B | Keys.Control, CreateNewProject);

            var newPlotButon = new BarButtonItem
                                   {
                                       Caption = "Create New Plot...",
                                       Description = "Create new plot",
                                       RibbonStyle = RibbonItemStyles.Large,
                                       Glyph = Resource.CreateNewPlot_32,
                                       LargeGlyph = Resource.CreateNewPlot_32,
                                       Id = 985
                                   };
            newPlotButon.SetSuperTip(newPlotButon.Caption, newPlotButon.Description);
            // Add returns the item with its links; setting BeginGroup on the first link draws a
            // separator above the plot button, dividing database items from output items.
            var barButtonItemLink = WorkItem.UIExtensionSites["ApplicationMenu"].Add(newPlotButon);
            WorkItem.Commands[CommandNames.CreateNewPlot].AddInvoker(newPlotButon, "ItemClick");
            barButtonItemLink.Links[0].BeginGroup = true;


            var openExcelFile = new BarButtonItem
                                    {
                                        Caption = "Open Excel File",
                                        Description = "Open an existing Excel file",
                                        Glyph = Resource.openExcelFile_32,
                                        LargeGlyph = Resource.openExcelFile_32,
                                        Id = 984
                                    };
            openExcelFile.SetSuperTip(openExcelFile.Caption, openExcelFile.Description);
            WorkItem.UIExtensionSites["ApplicationMenu"].Add(openExcelFile);
            WorkItem.Commands[CommandNames.OpenExcelFile].AddInvoker(openExcelFile, "ItemClick");

                        var openNewWorksheet = new BarButtonItem
                                       {
                                           Caption = "Open New Worksheet",
                                           Description = "Open an empty worksheet",
                                           Glyph = Resource.NewWorksheet_32,
                                           LargeGlyph = Resource.NewWorksheet_32,
                                           Id = 983
                                       };
            openNewWorksheet.SetSuperTip(openNewWorksheet.Caption, openNewWorksheet.Description);
            WorkItem.UIExtensionSites["ApplicationMenu"].Add(openNewWorksheet);
            WorkItem.Commands[CommandNames.OpenWorksheet].AddInvoker(openNewWorksheet, "ItemClick");

            var openTextfile = new BarButtonItem
                                   {
                                       Caption = "Open Textfile...",
                                       Description = "Opens a text file",
                                       Glyph = Resource.TextFile_32,
                                       LargeGlyph = Resource.TextFile_32,
                                       Id = 982
                                   };
            openTextfile.SetSuperTip(openTextfile.Caption, openTextfile.Description);
            WorkItem.UIExtensionSites["ApplicationMenu"].Add(openTextfile);
            WorkItem.Commands[CommandNames.OpenTextfile].AddInvoker(openTextfile, "ItemClick");

            var exit = new BarButtonItem
                           {
                               Caption = "Exit",
                               Description = "Exit PVTsim Nova",
                               ItemShortcut = new BarShortcut(Shortcut.AltF4),
                               CategoryGuid = new Guid("7c6b2403-27fa-479d-8373-a786bf7d3b0a"),
                               Glyph = Resource.Exit_32,
                               LargeGlyph = Resource.Exit_32,
                               Id = 981
                           };
            exit.SetSuperTip(exit.Caption, exit.Description);
            var barExit = WorkItem.UIExtensionSites["ApplicationMenu"].Add(exit);
            WorkItem.Commands[CommandNames.ExitPVTsim].AddInvoker(exit, "ItemClick");
            // Another separator sets Exit apart from the items above it.
            barExit.Links[0].BeginGroup = true;

            // Ctrl+Shift+A saves the selected fluid through AddCharToDatabase, and Ctrl+F4 closes
            // the active output window.
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.A | Keys.Shift | Keys.Control, AddCharToDatabase);
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.F4 | Keys.Control, CloseActiveOutputForm);

        }

        /// <summary>
        /// Docks the fluid info bar at the top and the output explorer at the right, hidden. It
        /// registers the explorer shortcuts and creates the fluid explorer without showing it. It
        /// also hooks the shell's closing and activation events, reads an optional start-up
        /// database and starts the focus-tracking timer.
        /// </summary>
        private void AddViews()
        {
            var panelInfo = new DockManagerSmartPartInfo
            {
                Title = "Fluid",
                Dock = DockingStyle.Top,
                Visibility = DockVisibility.Visible,
                ShowCloseButton = false,
                HideCaption = true,
                PreventResizeCursor = true
            };

            // The info bar has no close button, no caption and no resize cursor;
            // DockManager_StartSizing also refuses resizing for it.
            var fluidInfoView = WorkItem.Items.AddNew<CalculationFluidInfoView.CalculationFluidInfoView>();
            WorkItem.Workspaces["DockWorkspace"].Show(fluidInfoView, panelInfo);
            // The view sits in a container inside the DockPanel, so two Parent steps reach the
            // panel; the cast throws if the workspace hosts the view any other way.
            calculationInfoBarViewPanel = (DockPanel)fluidInfoView.Parent.Parent;
            // These handlers are on the dock manager shared by every panel, which is why they
            // check e.Panel.
            calculationInfoBarViewPanel.DockManager.Sizing += DockManager_Sizing;
            calculationInfoBarViewPanel.DockManager.StartSizing += DockManager_StartSizing;

            var explorerInfo = new DockManagerSmartPartInfo
            {
                Title = "Output Explorer",
                Dock = DockingStyle.Right,
                Visibility = DockVisibility.Hidden,
                ShowCloseButton = false
            };
            explorerInfo.HideImmediatelyOnAutoHide = true;

            // Added to the root work item under the id "OutputExplorer", so it is registered
            // beyond this module's own work item.
            outputExplorerView = WorkItem.RootWorkItem.Items.AddNew<OutputExplorer>("OutputExplorer");
            WorkItem.Workspaces["DockWorkspace"].Show(outputExplorerView, explorerInfo);
            outputExplorerViewPanel = (DockPanel)outputExplorerView.Parent.Parent;

            // Hack to make the OutputExplorer to be visible all the time when hiding
            int width = outputExplorerViewPanel.Width;
            // The panel is shown once and given back the width it had before it is hidden again;
            // this keeps the width it will use when OnOutputShown first reveals it.
            outputExplorerViewPanel.Visibility = DockVisibility.Visible;
            outputExplorerViewPanel.Width = width;
            outputExplorerViewPanel.Visibility = DockVisibility.Hidden;
            // DockManagerOnStartDocking cancels drag-docking for the explorer, and AllowFloating
            // false stops it from floating.
            outputExplorerViewPanel.DockManager.StartDocking += DockManagerOnStartDocking;
            outputExplorerViewPanel.Options.AllowFloating = false;

            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.X | Keys.Shift | Keys.Control, ShowOutputExplorer);
            // Ctrl+Tab and Ctrl+Shift+Tab both open the same window-list dialog.
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.Tab | Keys.Control, ShowMdiChildsExplorer);
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.Tab | Keys.Shift | Keys.Control, ShowMdiChildsExplorer);
            ShortCutHelperServiceClient.Service.RegisterShortcut(Keys.D | Keys.Control, ShowFluidExplorer);

            fluidExplorerView = WorkItem.Items.AddNew<FluidsExplorer>("FluidExplorer");

            var mainRibbonControl = (RibbonControl)WorkItem.RootWorkItem.Items["MainRibbonControl"];
            shell = mainRibbonControl.FindForm();
            // FormClosing sends every close of the main window through the project closing logic,
            // and Activated drives the focus restore.
            shell.FormClosing += shell_FormClosing;
            shell.Activated += shell_Activated;

            //Dev, Premade database
            dynamic shellDynamic = shell;
            // Form has no such property, so it is resolved at run time on the concrete shell type;
            // a non-empty value becomes TheDataBase, which SetupRecentlyOpenedDatabases(true)
            // tries first.
            if (shellDynamic != null && !String.IsNullOrEmpty(shellDynamic.TheDataBaseToOpenFromStart))
            {
                TheDataBase = shellDynamic.TheDataBaseToOpenFromStart;
            }

            // The shell's process id is stored once in a static field; each timer tick compares
            // the foreground window's process against it.
            GetWindowThreadProcessId(shell.Handle, out _shellProcessId);
            StartFocusTimer();
        }


        /// <summary>
        /// Only senders of type CustomDockManager are handled. The handler cancels the drag when
        /// the active panel's active control is the OutputExplorer, so the explorer stays where
        /// AddViews docked it.
        /// </summary>
        private void DockManagerOnStartDocking(object sender, DockPanelCancelEventArgs dockPanelCancelEventArgs)
        {
            var manager = sender as CustomDockManager;
            if (manager == null)
                return;

            var control = manager.ActivePanel.ActiveControl;

            if (control is OutputExplorer)
                dockPanelCancelEventArgs.Cancel = true;
        }

        /// <summary>
        /// Path of a database to open at start, copied from the shell in AddViews; null or empty
        /// means none.
        /// </summary>
        protected string TheDataBase
        {
            get;
            set;
        }

        /// <summary>
        /// Tries to open the file for reading with FileShare.None and closes it at once. Any
        /// IOException, including a missing file, counts as locked and gives true; other exception
        /// types propagate.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        #region Event reciever methods

        [CommandHandler(CommandNames.OpenProject)]
        public void OnOpenProject(object sender, EventArgs e)
        {
            // Any visible window in the modal workspace blocks the open, and the user gets the
            // message instead.
            if (CheckForOpenWindows("Please close all open menus before opening another database."))
            {
                return;
            }

            OpenBrowseProject();
        }

        /// <summary>
        /// Returns true after warning the user when at least one window is found; true means the
        /// caller must abort. The method is also handed to RecentlyController, so recent-menu opens
        /// use the same rule.
        /// </summary>
        private bool CheckForOpenWindows(string msg)
        {
            var activeWindows = GetActiveWindows(WorkItem.Workspaces["ModalWindows"].SmartParts);
            if (activeWindows.Any())
            {
                GarnetraMessageBox.Show(msg, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The dialog filter offers only .nfdb files, but a typed name can bypass it, so the
        /// extension is checked again case-insensitively. A name with no extension gives an empty
        /// string and is rejected too. The final false argument differs from the true used by the
        /// delayed auto-load. COMException is reported in a message; other exceptions propagate.
        /// </summary>
        private void OpenBrowseProject()
        {
            try
            {
                var selectProjectDailog = new OpenFileDialog { Title = "Select PVTsim Nova Database", Filter = "PVTsim Database File (*.nfdb)|*.nfdb" };

                if (selectProjectDailog.ShowDialog() == DialogResult.Cancel)
                    return;

                var extension = Path.GetExtension(selectProjectDailog.FileName);
                if (extension != null && extension.ToLower() != ".nfdb")
                {
                    GarnetraMessageBox.Show("Please select a PVTsim Nova database with the file extension nfdb.",
                                          MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                projectController.OpenProject(selectProjectDailog.FileName, false);
            }
            catch (COMException exc)
            {
                GarnetraMessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// The progress form currently in use; null when none is open. The controller's callbacks
        /// and the progress event all share this field.
        /// </summary>
        private ProgressForm progressForm = null;

        /// <summary>
        /// Stores the new form in the field, replacing any earlier reference, so progress events
        /// reach it. It does not close itself at 100 %, so CloseProgressForm is what ends it.
        /// </summary>
        private ProgressForm CreateProgressForm(bool simplemode)
        {
            progressForm = new ProgressForm
                               {
                                   CloseOn100Progress = false,
                                   AllowAbort = true
                               };
            return progressForm;
        }

        [CommandHandler(CommandNames.CreateNewProject)]
        public void OnCreateNewProject(object sender, EventArgs e)
        {
            CreateNewProject();
        }

        /// <summary>
        /// The dialog fills newSeriesList; an empty list means nothing was chosen and nothing is
        /// added. Otherwise every series goes into one plot inside one descriptor, in a container
        /// with ModuleGuids.DummyGuid, and the container goes to the output service.
        /// </summary>
        [CommandHandler(CommandNames.CreateNewPlot)]
        public void OnCreateNewPlot(object sender, EventArgs e)
        {
            IDynamicPlotSeries dynamicPlotSeries;
            var newSeriesList = new List<IPlotSeries>();
            PlotsServiceClient.Service.ShowCreateNewSeriesView(newSeriesList, out dynamicPlotSeries);

            if (newSeriesList.Count <= 0)
                return;

            var outputContainer = new OutputContainer(ModuleGuids.DummyGuid);

            outputContainer.PlotDescriptors = new[]
                                                  {
                                                      PlotDescriptorFactory.CreatePlotDescriptorWithOnePlot(
                                                          newSeriesList.ToArray(),
                                                          (UnitValueString)"Customized Plot", null, null, true)
                                                  };

            // The indexes reach the single descriptor built just above and its plot; clearing
            // ReadOnly makes the user-made plot editable.
            outputContainer.PlotDescriptors[0].Plots[0].ReadOnly = false;
            OutputServiceClient.Service.AddOutput(outputContainer);
        }

        [CommandHandler(CommandNames.OpenExcelFile)]
        public void OnOpenExcelFile(object sender, EventArgs e)
        {
            // A cancelled dialog adds nothing; any other result opens the chosen path.
            var openDlg = new OpenFileDialog { Title = "Select Excel File", Filter = "Excel Files (*.xlsx, *.xls)|*.xlsx;*.xls|All Files (*.*)|*.*" };
            if (openDlg.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            OpenExcelFile(openDlg.FileName);
        }

        [CommandHandler(CommandNames.OpenWorksheet)]
        public void OnOpenWorksheet(object sender, EventArgs e)
        {
            // An empty name makes OpenExcelFile skip reading and pass null bytes, which gives a
            // blank worksheet.
            OpenExcelFile(string.Empty);
        }

        [CommandHandler(CommandNames.OpenTextfile)]
        public void OnOpenTextfile(object sender, EventArgs e)
        {
            var openDlg = new OpenFileDialog { Title = "Select Text File" };
            if (openDlg.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            OpenTextfile(openDlg.FileName);
        }

        /// <summary>
        /// Closing the shell raises FormClosing, so Exit goes through shell_FormClosing and its
        /// project closing prompts like any other close.
        /// </summary>
        [CommandHandler(CommandNames.ExitPVTsim)]
        public void OnExitPVTsim(object sender, EventArgs e)
        {
            var mainRibbonControl = (RibbonControl)WorkItem.RootWorkItem.Items["MainRibbonControl"];
            shell = mainRibbonControl.FindForm();
            if (shell != null)
            {
                shell.Close();
            }
        }

        [CommandHandler(CommandNames.ShowFluidExplorer)]
        public void OnShowFluidExplorer(object sender, EventArgs e)
        {
            ShowFluidExplorer();
        }

        /// <summary>
        /// On the first output only, the explorer panel is made visible and set to position 2. This
        /// runs between BeginUpdate and EndUpdate, so the layout changes are applied together;
        /// later events only set the flag again.
        /// </summary>
        [EventSubscription("OutputShown", ThreadOption.UserInterface)]
        public void OnOutputShown(object sender, OutputShownEventArgs eventArgs)
        {
            if (!anyOutputShown)
            {
                outputExplorerViewPanel.DockManager.BeginUpdate();
                outputExplorerViewPanel.Visibility = DockVisibility.Visible;
                outputExplorerViewPanel.Index = 2;
                outputExplorerViewPanel.DockManager.EndUpdate();
            }
            anyOutputShown = true;
        }

        /// <summary>
        /// Aborts while modal windows are open. After the dialog returns OK, open projects are
        /// closed first, and a No from that step cancels the creation. The new file name is then
        /// moved to the top of the recent list: removing it before the push prevents a duplicate.
        /// Finally the menu is rebuilt without auto-loading.
        /// </summary>
        private void CreateNewProject()
        {
            if (CheckForOpenWindows("Please close all open menus before creating a new database."))
            {
                return;
            }

            if (CreateNewProjectDialog.ShowDialog(null, null) == DialogResult.OK)
            {
                // The false argument here differs from the true used when the window closes;
                // DialogResult.No means the user stopped the close.
                if (projectController.CloseOpenProjects(false) == DialogResult.No)
                    return;
                var newlySelectedProject = new FileInfo(CreateNewProjectDialog.FileName);
                WorkAreaServiceClient.Service.AddNewProject(CreateNewProjectDialog.ProjectName, newlySelectedProject, false);

                if (NavigationUserSettings.Instance.RecentlyOpenedDatabases.Contains(CreateNewProjectDialog.FileName))
                {
                    NavigationUserSettings.Instance.RecentlyOpenedDatabases.Remove(CreateNewProjectDialog.FileName);
                }
                NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push(CreateNewProjectDialog.FileName);
                SetupRecentlyOpenedDatabases(false);
            }
        }

        private void ShowMdiChildsExplorer()
        {
            var activeWindows = GetActiveWindows(WorkItem.Workspaces["ModalWindows"].SmartParts);
            var items = new List<UserControlInfo>();
            // The fluid explorer is listed only after it has been hosted in a form, that is, after
            // ShowFluidExplorer ran once; the output explorer is always listed.
            if (fluidExplorerView.ParentForm != null)
            {
                items.Add(new UserControlInfo()
                {
                    UserControl = fluidExplorerView,
                    Text = "Fluid Explorer"
                });
            }
            items.Add(new UserControlInfo()
            {
                UserControl = outputExplorerView,
                Text = "Output Explorer"
            });
            // Only the first smart part of the MDI workspace is listed, as "Output Window", and
            // only when at least one exists.
            if (WorkItem.Workspaces["MdiWorkspace"].SmartParts.Count > 0)
            {
                items.Add(new UserControlInfo()
                              {
                                  UserControl = (UserControl)WorkItem.Workspaces["MdiWorkspace"].SmartParts.FirstOrDefault(),
                                  Text = "Output Window"
                              });
            }

            // Shown modally with the shell as owner; using disposes the dialog when it closes.
            using (var childList = new MDIChildsExplorer())
            {
                childList.RefreshMdiChilds(activeWindows, items);
                childList.ShowDialog(shell);
            }
        }

        /// <summary>
        /// Keeps the parent forms of visible UserControls that sit on a form; items that are not
        /// UserControls are skipped, and empty input gives an empty list.
        /// </summary>
        private static IEnumerable<Form> GetActiveWindows(IEnumerable<object> smartParts)
        {
            var ret = new List<Form>();
            foreach (object wnd in smartParts)
            {
                var uc = wnd as UserControl;
                if (uc != null && uc.Visible && uc.ParentForm != null)
                {
                    // A control docked inside a DockPanel counts only while its panel floats. Its
                    // form then takes the panel's caption, so the list shows the panel title.
                    if (uc.Parent.Parent is DockPanel)
                    {
                        // this is a docked MDI window.. we (for some strange reason) need
                        // to dig the 'real' form out of the dockpanel's floatform
                        var dp = uc.Parent.Parent as DockPanel;
                        if (dp.FloatForm == null)
                            continue;
                        uc.ParentForm.Text = dp.Text;
                    }
                    ret.Add(uc.ParentForm);
                }
            }
            return ret;
        }

        private void ShowOutputExplorer()
        {
            ShowDockPanel(outputExplorerViewPanel);
        }

        /// <summary>
        /// Records the shell as owner form in the settings and recreates the view if needed. On the
        /// first call it docks the explorer as a floating panel. The panel is created before the
        /// project and fluid checks, but shown only after both pass, at the last saved position.
        /// </summary>
        private void ShowFluidExplorer()
        {
            NavigationUserSettings.Instance.SetOwnerForm(shell);

            // A new view has no panel yet, so clearing fluidsViewPanel forces the docking block
            // below to run for it.
            if (fluidExplorerView == null)
            {
                fluidExplorerView = WorkItem.Items.AddNew<FluidsExplorer>("FluidExplorer");
                fluidsViewPanel = null;
            }

            if (fluidsViewPanel == null)
            {
                // Starts floating at (100, 150), auto-hidden and closable, with the recommended
                // width and a height of 600.
                var panelInfo = new DockManagerSmartPartInfo
                                    {
                                        Title = "Fluid Explorer",
                                        Dock = DockingStyle.Float,
                                        Visibility = DockVisibility.AutoHide,
                                        ShowCloseButton = true,
                                        FloatLocation = new Point(100, 150), 
                                        FloatSize = new Size(fluidExplorerView.RecommendedFormWidth, 600)
                                    };

                WorkItem.Workspaces["DockWorkspace"].Show(fluidExplorerView, panelInfo);
                fluidsViewPanel = (DockPanel)fluidExplorerView.Parent.Parent;
                // With all six dock options off, the panel can only float.
                fluidsViewPanel.Options.AllowDockAsTabbedDocument = false;
                fluidsViewPanel.Options.AllowDockBottom = false;
                fluidsViewPanel.Options.AllowDockFill = false;
                fluidsViewPanel.Options.AllowDockLeft = false;
                fluidsViewPanel.Options.AllowDockRight = false;
                fluidsViewPanel.Options.AllowDockTop = false;
                fluidsViewPanel.SizeChanged += panel_SizeChanged;
                fluidExplorerView.UpdateView(true);

                // Each move stores the float location, and the next call restores it before
                // showing.
                fluidsViewPanel.LocationChanged += (sender, args) => NavigationUserSettings.Instance.FluidExplorerPosition = fluidsViewPanel.FloatLocation;
            }

            if (WorkAreaServiceClient.Service.CurrentProject == null)
            {
                GarnetraMessageBox.Show("No database is currently selected." + Environment.NewLine + "On the Application menu click 'Open PVTsim Nova Database...' to open existing database" +
                                  " or 'Create New Database' to create new database.");
                return;
            }

            // A project with no fluids has nothing to explore, so the user is pointed to creating
            // one instead.
            if (WorkAreaServiceClient.Service.CurrentProject.FluidCache.Count == 0)
            {
                GarnetraMessageBox.Show("No fluids in database '" + WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName + "'." + Environment.NewLine + "Please go to the Fluid Management tab on the ribbon and use one of the New Fluid options.");
                return;
            }
            fluidsViewPanel.FloatLocation = NavigationUserSettings.Instance.FluidExplorerPosition;
            ShowDockPanel(fluidsViewPanel);
        }

        /// <summary>
        /// Re-entry guard: setting FloatSize inside the handler raises SizeChanged again, and the
        /// flag makes that nested call return. Being static, it is shared by all instances.
        /// </summary>
        static bool in_panel_SizeChanged = false;
        /// <summary>
        /// Pins a floating panel's width to RecommendedFormWidth and leaves the height to the user;
        /// for example, with a recommended width of 450, dragging to 900×700 ends at 450×700.
        /// Panels that are not floating are left alone.
        /// </summary>
        void panel_SizeChanged(object sender, EventArgs e)
        {
            if (in_panel_SizeChanged) return;
           
            var panel = sender as DockPanel;
            if (panel.Dock != DockingStyle.Float)
            {
                return;
            }
            try
            {
                in_panel_SizeChanged = true;
                panel.FloatSize = new Size(fluidExplorerView.RecommendedFormWidth,panel.FloatSize.Height);
            }
            finally
            {
                in_panel_SizeChanged = false;
            }
        }

        /// <summary>
        /// For the fluids panel while it is not floating, a new width at or below
        /// RecommendedFormWidth is cancelled; with 450 recommended, 450 is refused and 451 is
        /// allowed.
        /// </summary>
        void DockManager_Sizing(object sender, SizingEventArgs e)
        {
            if (e.Panel == fluidsViewPanel && e.Panel.FloatForm == null)
            {
                if (e.NewSize.Width <= fluidExplorerView.RecommendedFormWidth)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Refusing the start of any sizing keeps the info bar at its docked size.
        /// </summary>
        void DockManager_StartSizing(object sender, StartSizingEventArgs e)
        {
            if (e.Panel == calculationInfoBarViewPanel)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A WinForms timer ticks on the UI thread every 800 ms; it is not kept in a field and is
        /// never stopped here, so it runs as long as the form does.
        /// </summary>
        private void StartFocusTimer()
        {
            var timer = new Timer();
            timer.Tick += focusTimer_Tick;
            timer.Interval = 800;
            timer.Start();
        }

        private void focusTimer_Tick(object sender, EventArgs e)
        {
            UpdateActiveProcessChanged();
        }

        /// <summary>
        /// Asks Windows for the foreground window and its process id. _changedProcess becomes true
        /// when that window belongs to another process. While this process is in front, the
        /// WinForms form for that handle is remembered; Control.FromHandle gives null for handles
        /// that are not forms of this process. Any exception is swallowed so a tick never fails.
        /// </summary>
        private void UpdateActiveProcessChanged()
        {
            try
            {
                uint activeprocessID;
                IntPtr activeWindowPtr = GetForegroundWindow();
                GetWindowThreadProcessId(activeWindowPtr, out activeprocessID);
                _changedProcess = !_shellProcessId.Equals(activeprocessID);
                if (!_changedProcess) _prevActiveForm = Control.FromHandle(activeWindowPtr) as Form;
            }
            catch { }
        }

        private void shell_Activated(object sender, EventArgs e)
        {
            // Without a remembered form there is nothing to refocus, so the flag is cleared.
            if (_prevActiveForm == null)
                _changedProcess = false;

            if (_changedProcess)
            {
                // The last tick saw another process in front, so focus goes back to the remembered
                // form, marshalled to its thread when required.
                if (_prevActiveForm != null && _prevActiveForm.InvokeRequired)
                    _prevActiveForm.Invoke(new BringFrontFormDelegate(FocusForm));
                else FocusForm();
            }
        }
        /// <summary>
        /// Relies on shell_Activated having checked that a form is remembered.
        /// </summary>
        private void FocusForm()
        {
            _prevActiveForm.Focus();
            _prevActiveForm.BringToFront();
        }
        delegate void BringFrontFormDelegate();

        /// <summary>
        /// Set once in AddViews from the shell's window handle.
        /// </summary>
        private static uint _shellProcessId;
        /// <summary>
        /// Passing a window handle suspends its drawing, and passing 0 restores it;
        /// ReloadOutputTabs uses it around its close-and-reopen pass.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
        private static extern bool LockWindowUpdate(Int32 hWndLock);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Writes the owning process id into the out parameter; the returned thread id is not used.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        private bool _changedProcess;

        Form _prevActiveForm;


        /// <summary>
        /// Activates the first MDI smart part whose ID equals the event's GUID; when none matches,
        /// nothing changes.
        /// </summary>
        [EventSubscription("SetOutputTabFocus", ThreadOption.UserInterface)]
        public void OnSetOutputTabFocus(object sender, EventArgs<Guid> eventArgs)
        {
            foreach (var formObject in WorkItem.Workspaces["MdiWorkspace"].SmartParts)
            {
                var identifier = formObject as ISmartPartIdentifier;
                if (identifier != null && identifier.ID == eventArgs.Data)
                {
                    WorkItem.Workspaces["MdiWorkspace"].Activate(formObject);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the title from Major.Minor of the version and the process bitness. For example,
        /// version 3.2 in a 64-bit process gives "… 3.2 (64 Bit) - Database: " followed by the full
        /// path, with " [Read-Only]" appended for read-only databases.
        /// </summary>
        [EventSubscription("ProjectListChanged", ThreadOption.UserInterface)]
        public void OnProjectListChanged(object sender, EventArgs eventArgs)
        {
            var mainRibbonControl = (RibbonControl)WorkItem.RootWorkItem.Items["MainRibbonControl"];
            shell = mainRibbonControl.FindForm();

            dynamic shellDynamic = shell;
            // The null test short-circuits, so InTestMode is read only on a real shell; in test
            // mode the title is left unchanged.
            if (!(shellDynamic == null || shellDynamic.InTestMode))
            {
                var version = SoftwareVersions.SoftwareVersionAsNovaVersion;
                string shortVersion = string.Format("{0}.{1}", version.Major, version.Minor);
                string title;
                if(Environment.Is64BitProcess )
                {
                    title= string.Format("{0} {1} ({2})", "PVTsim Nova", shortVersion, "64 Bit");
                }
                else
                {
                    title= string.Format("{0} {1} ({2})", "PVTsim Nova", shortVersion, "32 Bit");
                }

                if (WorkAreaServiceClient.Service.CurrentProject == null)
                {
                    shell.Text = string.Format("{0} - Database: No active database", title);
                }
                else
                {
                    // The read-only notice appears each time this event arrives while a read-only
                    // database is current.
                    if (WorkAreaServiceClient.Service.CurrentProject.GetDatabase().OpenedAsReadOnly)
                    {
                        ReadOnlyDatabaseAction();
                        shell.Text = string.Format("{0} - Database: {1} [Read-Only]",title,
                            WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName);
                    }
                    else
                    {
                        shell.Text = string.Format("{0} - Database: {1}", title,
                            WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName);
                    }
                }
            }
        }


        private static void ReadOnlyDatabaseAction()
        {
            GarnetraMessageBox.Show("The database is opened in read-only mode.\nChanges will not be saved in the database.",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, new Guid("{90036405-17C0-49FF-860F-180138C7B800}"));         
        }

        [EventSubscription("UpdateRibbonProgressBar", ThreadOption.UserInterface)]
        public void OnUpdateRibbonProgressBar(object sender, ProgressEventArgs eventArgs)
        {
            // Progress arriving while no form is open is dropped.
            if (progressForm == null)
                return;

            progressForm.UpdateProgressBar(eventArgs);
        }

        void repositoryItemProgressBar_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            e.DisplayText = customProgressText;
        }

        private void CloseProgressForm()
        {
            if (progressForm == null)
                return;
            // Off the UI thread, Invoke hides the form and waits, and BeginInvoke then queues
            // Dispose. An InvalidOperationException, raised when the form has no window handle, is
            // ignored. The field is cleared on every path.
            if (progressForm.InvokeRequired)
            {
                try
                {
                    progressForm.Invoke(new Action(progressForm.HideProgressForm));
                    progressForm.BeginInvoke(new Action(progressForm.Dispose));
                }
                catch (InvalidOperationException) { }
            }
            else
            {
                progressForm.HideProgressForm();
                progressForm.Dispose();
            }
            progressForm = null;
        }

        /// <summary>
        /// An empty or null name skips reading, so the worksheet gets null bytes and an empty
        /// caption. An IOException while reading is shown and nothing is added; other exceptions
        /// propagate.
        /// </summary>
        private static void OpenExcelFile(string filename)
        {
            byte[] bytes;
            try
            {
                bytes = string.IsNullOrEmpty(filename) ? null : File.ReadAllBytes(filename);
            }
            catch (IOException exception)
            {
                GarnetraMessageBox.Show(string.Format("Error occured opening Excel file: {0}", exception.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            OutputServiceClient.Service.AddOutput(new OutputContainer(ModuleGuids.DummyGuid)
            {
                WorksheetDescriptor =
                                new WorksheetDescriptor(bytes) { Caption = Path.GetFileNameWithoutExtension(filename), FileName = filename }
            });
        }

        /// <summary>
        /// Reads the whole file as text into an export result from the simulation service and shows
        /// it as one export descriptor; exceptions from ReadAllText propagate to the caller.
        /// </summary>
        private static void OpenTextfile(string fileName)
        {
            var exportResult = SimulationServiceClient.Service.CreateExportResult();
            exportResult.FileName = fileName;
            exportResult.Text = File.ReadAllText(fileName);

            OutputServiceClient.Service.AddOutput(new OutputContainer(ModuleGuids.DummyGuid)
            {
                ExportDescriptors =
                                new[] { new ExportDescriptor(exportResult, null, null, null) }
            });
        }

        [EventSubscription("BeforeMRUListPopup", ThreadOption.UserInterface)]
        public void OnBeforeMRUListPopup(object sender, EventArgs eventArgs)
        {
            // Rebuilds the recent list before the menu pops up, without auto-loading.
            SetupRecentlyOpenedDatabases(false);
        }

        /// <summary>
        /// A new RecentlyController is built on each call. When auto-load is allowed, an existing
        /// TheDataBase is scheduled first and turns auto-load off. With an empty recent list, the
        /// demo database is scheduled if its file exists. Finally, Execute fills the submenu and
        /// returns the recent databases not yet open, and the first of them is scheduled while
        /// auto-load is still on.
        /// </summary>
        private void SetupRecentlyOpenedDatabases(bool autoLoadFirstProject)
        {
            // Call to setup the "Open recent databases" submenu
            var controller = new RecentlyController(CheckForOpenWindows, barButtonItemOpenDatabase, WorkItem, projectController);
            if (autoLoadFirstProject &&
                !String.IsNullOrEmpty(TheDataBase))
            {
                if(controller.VerifyFileExists(TheDataBase))
                {
                    LoadDatabaseDelayed(TheDataBase);
                    autoLoadFirstProject = false;
                }
            }

            if (NavigationUserSettings.Instance.RecentlyOpenedDatabases.Count == 0)
            {
                if (autoLoadFirstProject)
                {
                    var fileInfo = DatabaseStrings.DemoDatabaseFileInfo;
                    if (fileInfo.Exists)
                    {
                        LoadDatabaseDelayed(fileInfo.FullName);
                    }
                }
            }

            // Execute has to run on every call, even without auto-load, because it is what fills
            // the "Open recent databases" submenu.
            var databasesNotOpened = controller.Execute();
            if (autoLoadFirstProject)
            {
                if (databasesNotOpened.Count > 0)
                {
                    LoadDatabaseDelayed(databasesNotOpened[0]);
                }
            }
        }

        /// <summary>
        /// Last path given to LoadDatabaseDelayed; every pending load timer and Run read it.
        /// </summary>
        private string databaseToAutoLoad;
        /// <summary>
        /// Each call starts a new 300 ms timer and overwrites the stored path, so any pending timer
        /// opens the most recent path. The timer keeps ticking until delayedLoadProjectTimer_Tick
        /// finds the conditions met.
        /// </summary>
        private void LoadDatabaseDelayed(string database)
        {
            this.databaseToAutoLoad = database;
            var delayedLoadProjectTimer = new Timer { Interval = 300 };
            delayedLoadProjectTimer.Tick += delayedLoadProjectTimer_Tick;
            delayedLoadProjectTimer.Start();
        }

        /// <summary>
        /// With the shell's drawing suspended, every MDI output hosted in a form is closed while
        /// its GUID is recorded, including which one was the active child. All are then reopened
        /// through the output explorer in their original order. The active one is opened again
        /// last, which brings it back to the front. The finally block restores drawing even if a
        /// step throws.
        /// </summary>
        private void ReloadOutputTabs()
        {
            try
            {
                LockWindowUpdate(shell.Handle.ToInt32());

                var guids = new List<Guid>();
                Guid selectedGuid = Guid.Empty;

                foreach (var smartPart in WorkItem.Workspaces["MdiWorkspace"].SmartParts)
                {
                    var parent = ((UserControl) smartPart).ParentForm;
                    if (parent != null)
                    {
                        // The casts require every MDI smart part to be both a UserControl and an
                        // ISmartPartIdentifier.
                        var guid = ((ISmartPartIdentifier) smartPart).ID;
                        guids.Add(guid);
                        if (selectedGuid == Guid.Empty)
                        {
                            if (shell.ActiveMdiChild == parent)
                            {
                                selectedGuid = guid;
                            }
                        }

                        parent.Close();
                    }
                }

                foreach (var guid in guids)
                {
                    outputExplorerView.OpenOutput(guid);
                }

                if (selectedGuid != Guid.Empty)
                {
                    outputExplorerView.OpenOutput(selectedGuid);
                }
            }
            finally
            {
                LockWindowUpdate(0);                
            }
        }

        /// <summary>
        /// Static; non-null while a wait for the network to return is shown.
        /// </summary>
        static WaitForConnection waitForConnection;

        /// <summary>
        /// Offers to make temporary fluids permanent and then closes the current project.
        /// Environment.Exit(-1) sits in finally, so the process ends with code -1 even if a step
        /// throws.
        /// </summary>
        [EventSubscription("ForceShutDown", ThreadOption.UserInterface)]
        public void shell_ForceShutDown(object sender, EventArgs e)
        {
            try
            {
                if (WorkAreaServiceClient.Service.CurrentFluidCache != null)
                {
                    if (WorkAreaServiceClient.Service.CurrentFluidCache.GetFluidList().Any(s => s.TemporaryFluid))
                    {
                        if (GarnetraMessageBox.Show("The database contains temporary fluids which will be removed upon exit.\nDo you want to save them?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button1,
                            new Guid("{94FD8C97-A9B7-4B48-9184-A74F107AB4C8}")) == DialogResult.Yes)
                        {
                            WorkAreaServiceClient.Service.CurrentFluidCache.MakeFluidsPermanent(WorkAreaServiceClient.Service.CurrentFluidCache.GetFluidList());
                        }
                    }
                }

                projectController.CloseProject(WorkAreaServiceClient.Service.CurrentProject);
            }
            finally
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Maps the result of CloseOpenProjects(true). Yes lets the shell's PromptForClose decide,
        /// and it may set Cancel. No cancels the close. OK means the project is already closed. Any
        /// other result leaves e unchanged.
        /// </summary>
        private void shell_FormClosing(object sender, FormClosingEventArgs e)
        {
            switch (projectController.CloseOpenProjects(true))
            {
                case DialogResult.Yes:
                    {
                        // PromptForClose belongs to the concrete shell type, so it is called
                        // dynamically; a sender without it throws at run time.
                        dynamic dyntShell = sender;
                        dyntShell.PromptForClose(e);
                    }
                    break;

                case DialogResult.No:
                    // Cancel the event (yep, this seems odd!)
                    e.Cancel = true;
                    break;

                case DialogResult.OK:
                    // Project has been closed and we're ready to quit
                    break;
            }

            // On a cancelled close the output windows are rebuilt by ReloadOutputTabs and the
            // project stays open.
            if (e.Cancel)
            {
                ReloadOutputTabs();
                return;
            }

            projectController.CloseProject(WorkAreaServiceClient.Service.CurrentProject);
        }

        private void ShowDockPanel(DockPanel panel)
        {
            // A docked panel works as a toggle: when it can already take focus it is hidden at
            // once. Otherwise it is brought forward and shown, and its first child gets focus. A
            // floating panel is only brought forward and shown, never hidden.
            if (panel.FloatForm == null)
            {
                if (panel.CanFocus)
                {
                    panel.HideImmediately();
                    return;
                }

                panel.BringToFront();
                panel.Show();
                if (panel.Controls.Count > 0)
                {
                    panel.Controls[0].Focus();
                }
            }
            else
            {
                panel.FloatForm.BringToFront();
                panel.FloatForm.Show();
            }
        }

        /// <summary>
        /// Waits, ticking every 300 ms, until the pure component user database file exists and no
        /// migration is running. It then stops its own timer and opens the stored path with the
        /// flag set to true.
        /// </summary>
        private void delayedLoadProjectTimer_Tick(object sender, EventArgs e)
        {
            if (!WorkAreaServiceClient.Service.PureComponentContainer.PureDbUserFileExists)
                return;

            if (WorkAreaServiceClient.Service.PureComponentContainer.Migrating)
                return;

            var timer = sender as Timer;
            if (timer != null) timer.Stop();
            projectController.OpenProject(databaseToAutoLoad, true);
        }

        /// <summary>
        /// Saves the current fluid only when a database is loaded and a fluid with a non-empty Guid
        /// is selected; otherwise it reports which one is missing.
        /// </summary>
        private void AddCharToDatabase()
        {
            if (WorkAreaServiceClient.Service.CurrentProject != null)
            {
                var prop = WorkAreaServiceClient.Service.CurrentProject.FluidCache.CurrentFluid;
                if (prop != null && prop.Guid != Guid.Empty)
                {
                    WorkAreaServiceClient.Service.CurrentProject.FluidCache.SaveCharacterizedFluid(prop, null);
                }
                else
                {
                    GarnetraMessageBox.Show("Cannot complete operation. No fluid set as selected.");
                }
            }
            else
            {
                GarnetraMessageBox.Show("Cannot complete operation. No database is loaded.");
            }
        }

        private void CloseActiveOutputForm()
        {
            // Closes the form hosting the active MDI smart part; with none active, nothing
            // happens.
            var activeForm = (UserControl)WorkItem.Workspaces["MdiWorkspace"].ActiveSmartPart;
            if (activeForm != null && activeForm.ParentForm != null)
            {
                activeForm.ParentForm.Close();
            }
        }

        private void PrepareNetworkCheck()
        {
            // The subscription is to a static event, so it stays in place until removed.
            NetworkChange.NetworkAvailabilityChanged += NetworkChangeOnNetworkAvailabilityChanged;
        }

        private void NetworkChangeOnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs networkAvailabilityEventArgs)
        {
            // if there's no database opened, there's nothing to wait around for
            if (WorkAreaServiceClient.Service.CurrentProject == null)
                return;

            // if the database isn't stored on a network drive, there's nothing to wait around for
            if (!IOAccessInformation.IsOnNetworkDrive(WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo))
                return;

            // The network is back while a wait is shown, so the wait form is hidden and cleared.
            // Any other change, whether a loss or a return with no wait pending, starts a new
            // WaitForConnection with the shell and the controller.
            if (networkAvailabilityEventArgs.IsAvailable && waitForConnection != null)
            {
                waitForConnection.Form.HideProgressForm();
                waitForConnection = null;
                return;
            }
            waitForConnection = new WaitForConnection();
            waitForConnection.Start(shell, projectController);
        }
        #endregion
    }
}
