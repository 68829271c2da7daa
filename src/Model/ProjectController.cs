/*
 * Opens, closes and upgrades project database files for the shell form, using the work-area
 * service for database status and project lifetime. OpenProject checks whether the file is already
 * open or missing, has CloseOpenProjects release the current project, then branches on the
 * reported status. Depending on the status it opens the file normally or read-only, refuses with a
 * message, or copies an older database to a new file and upgrades the copy on a BackgroundWorker
 * behind a modal progress form. The fields ProjectFile, TargetFile and ProgressForm carry the
 * source, target and form from OpenProject into the worker handlers. A successful open or upgrade
 * moves the file to the top of the recently opened list and invokes the shell's refresh callback.
 */
namespace Garnetra.SmartClient.Business.Navigation.Model
{
	#region

	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;

	using Garnetra.SmartClient.Business.Navigation.Views.CreateProjectView;
	using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
	using Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations;
	using Garnetra.SmartClient.Foundational.Repository.Interface.Model;
	using Garnetra.SmartClient.Foundational.UI.Factory;
	using Garnetra.SmartClient.Foundational.UI.Forms;
	using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
	using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
	using Garnetra.SmartClient.Infrastructure.Framework;
	using Garnetra.SmartClient.Infrastructure.Framework.Model.Utility;
	using Garnetra.SmartClient.Utility.Common.General.Constants;

	using DevExpress.XtraSplashScreen;

	using DialogResult = System.Windows.Forms.DialogResult;

	#endregion

	internal class ProjectController
	{
		readonly Form Shell;
		/// <summary>
		/// Invoked with false after the recent list changes and when a requested file is missing.
		/// </summary>
		readonly Action<bool> SetupRecentlyOpenedDatabases;
		/// <summary>
		/// Called with true before an upgrade starts. The returned form is shown modally and polled
		/// for Aborted by the worker.
		/// </summary>
		readonly Func<bool, ProgressForm> CreateProgressForm;
		/// <summary>
		/// Called from the worker when the upgrade ends, which ends the modal ShowDialog in
		/// OpenProject.
		/// </summary>
		readonly Action CloseProgressForm;
		/// <summary>
		/// The file being opened. It is replaced by the demo database when the fallback applies,
		/// and it is the copy source for an upgrade.
		/// </summary>
		FileInfo ProjectFile;
		/// <summary>
		/// Path chosen for an upgrade: the copy is written here and upgraded in place, and it is
		/// deleted again on cancel, error or an empty result.
		/// </summary>
		string TargetFile;
		ProgressForm ProgressForm;

		public ProjectController(Form shell, Action<bool> setupRecentlyOpenedDatabases, Func<bool, ProgressForm> createProgressForm, Action closeProgressForm)
		{
			Shell = shell;
			SetupRecentlyOpenedDatabases = setupRecentlyOpenedDatabases;
			CreateProgressForm = createProgressForm;
			CloseProgressForm = closeProgressForm;
		}

		/// <summary>
		/// Every exception raised inside the try ends in the corrupted-database message instead of
		/// propagating. This includes a rethrown status exception and an unknown status.
		/// </summary>
		public void OpenProject(string filename, bool useDemoDbIfFileDoesNotExist = false)
		{
			ProjectFile = new FileInfo(filename);

			try
			{
				// The already-open check runs before the existence check, so an open file that has
				// since vanished still reports as open.
				if (WorkAreaServiceClient.Service.IsProjectOpen(ProjectFile))
				{
					GarnetraMessageBox.Show("Database is already open", MessageBoxButtons.OK, MessageBoxIcon.None);
					return;
				}

				if (!ProjectFile.Exists)
				{
					// Runs before the demo fallback, so the recent list is refreshed even when the
					// demo file is used.
					SetupRecentlyOpenedDatabases(false);
					if (useDemoDbIfFileDoesNotExist)
					{
						ProjectFile = GetDemodatabaseFileInfo();
						// The method returns with no message when the demo database is missing
						// too.
						if (ProjectFile == null) { return; }
					}
					else
					{
						GarnetraMessageBox.Show("Database \"" + ProjectFile.FullName + "\" was not found.\nIt may have been deleted or renamed after PVTsim have opened", MessageBoxButtons.OK, MessageBoxIcon.None);
						return;
					}
				}

				// With formClosing false, any answer other than No means the current project is
				// already closed here, before the new file's status is read. A later refusal
				// therefore leaves no project open.
				if (CloseOpenProjects() == DialogResult.No) { return; }

				// Only the negation is passed to the service, so its second argument is true just
				// for files that are not on a network drive.
				var isOnNetworkDrive = IOAccessInformation.IsOnNetworkDrive(ProjectFile);

				var databaseInformation = WorkAreaServiceClient.Service.GetDatabaseStatus(ProjectFile);

				switch (databaseInformation.Status)
				{
					case DatabaseStatus.Exception:
						// Rethrown so that the catch below reports the file as corrupted.
						throw databaseInformation.Exception;
					case DatabaseStatus.Locked:
						GarnetraMessageBox.Show(DatabaseStrings.StatusDatabaseLocked(ProjectFile.FullName) + "\nPlease try again later.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					case DatabaseStatus.Other:
						GarnetraMessageBox.Show(databaseInformation.UserMessage, MessageBoxButtons.OK, MessageBoxIcon.None);
						return;
					case DatabaseStatus.Unsupported:
						GarnetraMessageBox.Show("Database is of a older unsupported internal Nova version. Cannot open.", MessageBoxButtons.OK, MessageBoxIcon.None);
						return;
					case DatabaseStatus.NewerVersion:
						GarnetraMessageBox.Show(DatabaseStrings.StatusToNewUpgradeNova(databaseInformation.Information.DatabaseNovaVersion), MessageBoxButtons.OK, MessageBoxIcon.None);
						return;
					case DatabaseStatus.ReadOnly:
						if (GarnetraMessageBox.Show(DatabaseStrings.StatusNewerOpenAsReadonly(ProjectFile.FullName, databaseInformation.Information.DatabaseNovaVersion),
							MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
						{
							return;
						}
						using (new WaitCursor(null))
						{
							WorkAreaServiceClient.Service.AddExistingProjectInReadOnlyMode(ProjectFile, !isOnNetworkDrive);
						}
						UpdateRecentlyOpenedDatabases(ProjectFile.FullName);
						return;
					case DatabaseStatus.Supported:
						using (new WaitCursor(null))
						{
							WorkAreaServiceClient.Service.AddExistingProject(ProjectFile, !isOnNetworkDrive);
						}
						UpdateRecentlyOpenedDatabases(ProjectFile.FullName);
						return;
					case DatabaseStatus.ToOld:
						{
							string oldversion;
							// A version with major 1 is shown as just "1". Others are shown in
							// full, e.g. 2.1 stays "2.1".
							if (databaseInformation.Information.DatabaseNovaVersion.Major == 1)
								oldversion = "1";
							else
								oldversion = databaseInformation.Information.DatabaseNovaVersion.ToString();

							if (GarnetraMessageBox.Show("The database: \"" + ProjectFile.FullName + "\" is from an older version of PVTsim Nova (v. " + oldversion + ") and will need to be upgraded.\n"
							            + "Do you want to upgrade it now (a new filename will have to be provided in the next step)?", MessageBoxButtons.YesNo,
							            MessageBoxIcon.Exclamation) == DialogResult.No)
								{ return; }

							// Proposes a name next to the source file, e.g. "Fluids.nfdb" becomes
							// "FluidsV3.nfdb".
							var upgradeFile = GetNewFileName(ProjectFile);
							var projectDirectory = ProjectFile.DirectoryName;

							// Only Cancel aborts. The path the user confirms is then read back
							// from CreateNewProjectDialog.FileName.
							if (CreateNewProjectDialog.ShowDialogWithFileCheck(ProjectFile.FullName, projectDirectory, upgradeFile) == DialogResult.Cancel) { return; }

							var readAccess = CheckForUpgradeAccess(new FileInfo(CreateNewProjectDialog.FileName));
							// A non-null text from the check means the chosen location cannot be
							// written.
							if (!string.IsNullOrEmpty(readAccess))
							{
								GarnetraMessageBox.Show(string.Format("The selected new databasefile cannot be used: {0}. {1}Cannot proceed.", readAccess, Environment.NewLine));
								return;
							}

							using (new WaitCursor(null))
							{
								// The form and TargetFile are set before RunWorkerAsync because
								// the worker reads both. ShowDialog then blocks until the worker
								// calls CloseProgressForm.
								ProgressForm = CreateProgressForm(true);

								TargetFile = CreateNewProjectDialog.FileName;
								var updateWorker = new BackgroundWorker();
								updateWorker.DoWork += UpdateWorkerOnDoWork;
								updateWorker.RunWorkerCompleted += UpdateWorkerRunWorkerCompleted;
								updateWorker.RunWorkerAsync(CreateNewProjectDialog.FileName);
								// Turned off again in UpdateWorkerRunWorkerCompleted.
								Application.UseWaitCursor = true;
								ProgressForm.ShowDialog(Shell);
							}
							return;
						}
					default:
						throw new Exception(string.Format("Enum not implemented: {0}", databaseInformation.Status));
				}
			}
			catch (Exception)
			{
				GarnetraMessageBox.Show(
					"Database \"" + ProjectFile.FullName + "\" is corrupted or it is not a PVTsim Nova database!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Overwrites an existing target. A copy of a read-only source keeps that flag, so it is
		/// cleared here, and the upgrade can then write to the copy.
		/// </summary>
		void CopyFileAndRemoveReadOnly(FileInfo sourceFile, string targetFile)
		{
			File.Copy(sourceFile.FullName, targetFile, true);
			var attributes = File.GetAttributes(targetFile);
			var isReadOnly = attributes.HasFlag(FileAttributes.ReadOnly);
			if (!isReadOnly){ return; }
			attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
			File.SetAttributes(targetFile, attributes);
		}

		FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
		{
			// Clears only the given bits, e.g. ReadOnly|Archive with ReadOnly removed leaves
			// Archive.
			return attributes & ~attributesToRemove;
		}

		/// <summary>
		/// Returns a bare file name, not a path. "Fluids.nfdb" gives "FluidsV3.nfdb" if that file
		/// is free, otherwise "FluidsV3_1.nfdb", "FluidsV3_2.nfdb" and so on. "FluidsV3.nfdb" skips
		/// the plain candidate and goes to "FluidsV3_1.nfdb".
		/// </summary>
		public static string GetNewFileName(FileInfo projectFile)
		{
			var projectFilename = Path.GetFileNameWithoutExtension(projectFile.Name);

			const string suffix = "V3";
			var endsWithSuffix = projectFilename.EndsWith(suffix);

			var projectDirectory = projectFile.DirectoryName;

			var newVersionName = string.Format("{0}{1}.nfdb", projectFilename, suffix);
			if (!endsWithSuffix && !File.Exists(Path.Combine(projectDirectory, newVersionName)))
			{
				return newVersionName;
			}

			// Tries _1 through _100. If all of them exist, the unnumbered name is returned even
			// though it may exist.
			const int tries = 100;
			for (var i = 0; i < tries; i++)
			{
				var numberedName = projectFilename;
				if (endsWithSuffix)
				{
					numberedName += string.Format("_{0}.nfdb", i + 1);
				}
				else
				{
					numberedName += string.Format("{0}_{1}.nfdb", suffix, i + 1);
				}

				var file = Path.Combine(projectDirectory, numberedName);
				if (!File.Exists(file))
				{
					return numberedName;
				}
			}

			return newVersionName;
		}

		/// <summary>
		/// Returns null when the file may be used, otherwise a message. A read-only existing file
		/// fails at once. Write access to the folder is probed by creating a randomly named file
		/// that is deleted on close.
		/// </summary>
		private string CheckForUpgradeAccess(FileInfo projectFile)
		{
			if (projectFile.Exists && projectFile.IsReadOnly)
			{
				return "Unable to perform an upgrade. Ensure the database file is not Read-Only!";
			}
			try
			{
				using (File.Create(Path.Combine(projectFile.DirectoryName, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
				{}
			}
			catch (UnauthorizedAccessException)
			{
				// Only an access denial is reported. Any other exception from the probe leaves the
				// result null.
				return "Unable to perform an upgrade. Ensure you have write access to the database location folder!";
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Returns No when the user backs out. With no project open it returns OK. After a
		/// confirmed close it returns Yes, and it returns OK when exit is confirmed with temporary
		/// fluids present. When formClosing is true the project is left open.
		/// </summary>
		public DialogResult CloseOpenProjects(bool formClosing = false)
		{
			if (WorkAreaServiceClient.Service.CurrentProject == null)
			{
				return DialogResult.OK;
			}

			// Yes here marks the read-only branch. The same variable later holds the user's
			// answer.
			var answer = WorkAreaServiceClient.Service.CurrentProject.GetDatabase().OpenedAsReadOnly ? DialogResult.Yes : DialogResult.No;
			if (answer == DialogResult.Yes)
			{
				// A prompt appears only if the read-only database was changed or any cached fluid
				// is temporary.
				if (WorkAreaServiceClient.Service.CurrentProject.ChangesToReadOnly
				    || WorkAreaServiceClient.Service.CurrentProject.FluidCache != null && WorkAreaServiceClient.Service.CurrentProject.FluidCache.GetFluidList().Any(s => s.TemporaryFluid))
				{
					var result = GarnetraMessageBox.Show("You have made changes to the Read-Only database.\nTo save those changes the fluids need to be exported to another database.\nDo you want to export all fluids to another database?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button3);
					switch (result)
					{
						case DialogResult.Yes:
							var dialogResult = SaveAs();
							// Retry comes from SaveAs for a refused target, so the file dialog
							// reopens until the export succeeds or the user cancels.
							while (dialogResult == DialogResult.Retry)
							{
								// try again
								dialogResult = SaveAs();
							}
							switch (dialogResult)
							{
								case DialogResult.OK:
									GarnetraMessageBox.Show("Fluids exported successfully!");
									break;
								case DialogResult.Cancel:
									// Cancelling the file dialog cancels the whole close.
									return DialogResult.No;
							}
							break;
						case DialogResult.No:
							// Choosing No discards the changes and the project is closed below.
							break;
						case DialogResult.Cancel:
							return DialogResult.No;
					}
				}
			}
			else
			{
				// For a writable database, only temporary fluids trigger a question.
				answer = WorkAreaServiceClient.Service.CurrentProject.FluidCache != null && WorkAreaServiceClient.Service.CurrentProject.FluidCache.GetFluidList().Any(s => s.TemporaryFluid)
					? DialogResult.No
					: DialogResult.Yes;
				if (answer == DialogResult.No)
				{
					if (formClosing)
					{
						// On exit, Yes is turned into OK and anything else into No.
						answer = GarnetraMessageBox.Show("The currently selected database contains temporary fluids, which will be removed upon exit.\nDo you still want to exit PVTsim Nova?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes
							? DialogResult.OK
							: DialogResult.No;
					}
					else
					{
						answer = GarnetraMessageBox.Show("The currently selected database contains temporary fluids, which will be removed when shifting to another database.\nDo you still want to shift database?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					}
				}
			}

			if (answer == DialogResult.No) { return DialogResult.No; }

			if (!formClosing)
			{
				// The project is closed only when switching databases.
				CloseProject(WorkAreaServiceClient.Service.CurrentProject);
			}

			return answer;
		}

		/// <summary>
		/// Returns null when the demo database file does not exist.
		/// </summary>
		public FileInfo GetDemodatabaseFileInfo()
		{
			var demodbFileInfo = DatabaseStrings.DemoDatabaseFileInfo;
			if (demodbFileInfo.Exists)
			{
				return demodbFileInfo;
			}
			return null;
		}

		void UpdateRecentlyOpenedDatabases(string filename)
		{
			// Any earlier entry is removed before the push, so the name appears once after it.
			if (NavigationUserSettings.Instance.RecentlyOpenedDatabases.Contains(filename))
			{
				NavigationUserSettings.Instance.RecentlyOpenedDatabases.Remove(filename);
			}

			NavigationUserSettings.Instance.RecentlyOpenedDatabases.Push(filename);
			SetupRecentlyOpenedDatabases(false);
		}

		/// <summary>
		/// Returns Cancel when the dialog is cancelled, Retry with a message when the target cannot
		/// be used, and OK after every fluid in the current cache is copied into the target. An
		/// existing file is opened and a new name creates a database, which is why both the
		/// existence check and the overwrite prompt are off.
		/// </summary>
		private DialogResult SaveAs()
		{
			var sqlfileDialog = new SaveFileDialog
			{
				Title = "Select a PVTsim Nova database or enter a new name to create one",
				Filter = "PVTsim Database File (*.nfdb)|*.nfdb",
				CheckFileExists = false,
				OverwritePrompt = false
			};

			var dialogResult = sqlfileDialog.ShowDialog();
			sqlfileDialog.Dispose();
			if (dialogResult == DialogResult.Cancel)
			{
				return DialogResult.Cancel;
			}

			// Full paths are compared as exact strings.
			if (WorkAreaServiceClient.Service.CurrentProject.DatabaseFileInfo.FullName == sqlfileDialog.FileName)
			{
				GarnetraMessageBox.Show("Export to the current database is not allowed");
				return DialogResult.Retry;
			}

			var file = new FileInfo(sqlfileDialog.FileName);
			// The target project is disposed when the using block ends, after the copy.
			using (var project = file.Exists ? WorkAreaServiceClient.Service.GetProjectFromFile(file, false, ReadOnly.FullAccess, false) : WorkAreaServiceClient.Service.CreateNewProject(file.Name, file, false))
			{
				if (project.OpenedAsReadOnly)
				{
					GarnetraMessageBox.Show("You do not have write access to the database:\n" + file.FullName);
					return DialogResult.Retry;
				}
				var databaseInformation = project.GetDatabase().DatabaseInformation;

				switch (databaseInformation.Status)
				{
					case DatabaseStatus.Exception:
						GarnetraMessageBox.Show(DatabaseStrings.StatusUnknownError(databaseInformation.Exception), MessageBoxButtons.OK, MessageBoxIcon.None);
						return DialogResult.Retry;
					case DatabaseStatus.Locked:
						GarnetraMessageBox.Show(DatabaseStrings.StatusDatabaseLocked(file.FullName), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return DialogResult.Retry;
					case DatabaseStatus.Other:
						GarnetraMessageBox.Show(databaseInformation.UserMessage, MessageBoxButtons.OK, MessageBoxIcon.None);
						return DialogResult.Retry;
					case DatabaseStatus.Unsupported:
						GarnetraMessageBox.Show("Database is of a older unsupported internal Nova version. Cannot open.", MessageBoxButtons.OK, MessageBoxIcon.None);
						return DialogResult.Retry;
					case DatabaseStatus.NewerVersion:
					case DatabaseStatus.ReadOnly:
						GarnetraMessageBox.Show(DatabaseStrings.StatusToNewUpgradeNova(databaseInformation.Information.DatabaseNovaVersion));
						return DialogResult.Retry;
					case DatabaseStatus.Supported:
						// The wait form is closed in finally even if the copy throws. The
						// exception then leaves SaveAs.
						var nonFadingWaitForm = SplashScreenManagerFactory.CreateNonFadingWaitForm();
						nonFadingWaitForm.ShowWaitForm();
						nonFadingWaitForm.SetWaitFormDescription("Exporting Fluids");
						try
						{
							WorkAreaServiceClient.Service.CopyFluidsBetweenProjects(
								WorkAreaServiceClient.Service.CurrentProject, project,
								WorkAreaServiceClient.Service.CurrentFluidCache.GetFluidList());
						}
						finally
						{
							nonFadingWaitForm.CloseWaitForm();
						}
						break;
					// An old-version target must be upgraded first, so the user must pick another file.
					case DatabaseStatus.ToOld:
						GarnetraMessageBox.Show(DatabaseStrings.StatusOlderUpdate(databaseInformation.Information.DatabaseNovaVersion));
						return DialogResult.Retry;
					default:
						throw new Exception(string.Format("Enum not implemented: {0}", databaseInformation.Status));
				}
			}
			return DialogResult.OK;
		}

		/// <summary>
		/// A null project is ignored.
		/// </summary>
		public void CloseProject(IProject project)
		{
			if (project != null)
			{
				WorkAreaServiceClient.Service.CloseProject(project.ID);
			}
		}

		/// <summary>
		/// Runs on the worker thread. The source database is never modified, because only the copy
		/// at TargetFile is upgraded.
		/// </summary>
		void UpdateWorkerOnDoWork(object sender, DoWorkEventArgs e)
		{
			Application.UseWaitCursor = true;
			try
			{
				CopyFileAndRemoveReadOnly(ProjectFile, TargetFile);
				e.Result = WorkAreaServiceClient.Service.UpgradeDatabase(new FileInfo(TargetFile));
				// Counts as cancelled only when the user aborted and the service returned no
				// project.
				e.Cancel = ProgressForm.Aborted && e.Result == null;
			}
			finally
			{
				// Closes the modal progress form opened in OpenProject, also when the copy or the
				// upgrade fails, which lets the ShowDialog call there return.
				CloseProgressForm();
			}
		}

		/// <summary>
		/// Runs after the worker ends. It turns off the wait cursor set in OpenProject and removes
		/// the partial target on cancel, error or a null result.
		/// </summary>
		void UpdateWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Application.UseWaitCursor = false;
			if (e.Cancelled)
			{
				DeleteTargetFile();
				return;
			}
			if (e.Error != null)
			{
				DeleteTargetFile();
				throw e.Error;
			}

			var project = e.Result as IProject;
			if (project == null)
			{
				DeleteTargetFile();
				throw new Exception("Upgrade result should not be null.");
			}

			var fluidCount = project.FluidCache.FluidCount;
			var depowaxCount = project.FlowSimulationCache.Count;

			// e.g. 1 gives "1 fluid has", 3 gives "3 fluids have", and 0 gives "0 fluid has".
			var message = fluidCount + " fluid" + (fluidCount > 1 ? "s have" : " has") + " been successfully updated into: \"" + TargetFile + "\".";
			// The Depowax line is added only when at least one case was upgraded.
			if (depowaxCount > 0)
			{
				message += string.Format("\nIn addition {0} Depowax case{1} also been updated.", depowaxCount, depowaxCount == 1 ? " has" : "s have");
			}
			GarnetraMessageBox.Show(message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

			// The dialog's FileName is the same path that was stored in TargetFile.
			UpdateRecentlyOpenedDatabases(CreateNewProjectDialog.FileName);
		}

		private void DeleteTargetFile()
		{
			// Does nothing when the target was never created.
			if (File.Exists(TargetFile)) File.Delete(TargetFile);
		}
	}
}
