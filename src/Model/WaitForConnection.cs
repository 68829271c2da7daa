/*
 * Shows a wait dialog with a Stop button while a lost database connection is being recovered, and
 * closes the current project if the user stops waiting. Start must be called first, because it
 * creates the form and stores the project controller that the worker handlers read later. The
 * dialog is shown from a BackgroundWorker, and its completion handler decides whether to close the
 * project.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.UI.Forms;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;

namespace Garnetra.SmartClient.Business.Navigation.Model
{
    class WaitForConnection
    {
        BackgroundWorker Worker;
        public WaitFormWithButton Form;
        ProjectController Project;

        /// <summary>
        /// Sets the fields before RunWorkerAsync, so that Form and Project are assigned before
        /// either worker handler can run.
        /// </summary>
        public void Start(Form ownerForm, ProjectController project)
        {
            Project = project;
            Form = new WaitFormWithButton(ownerForm);
            Form.SetLabel = string.Format("Connection to database lost, trying to reconnect. Select \"Stop\" to close current project otherwise wait for connection", System.Environment.NewLine);
            Worker = new BackgroundWorker {WorkerReportsProgress = true};
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += WorkerOnDoWork;
            Worker.RunWorkerCompleted += WorkerOnRunWorkerCompleted;
            Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread: it sets the default DevExpress skin, then shows the progress
        /// dialog, and the worker finishes once that call returns.
        /// </summary>
        void WorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = "Office 2010 Blue";
            Form.ShowProgressForm(true);
        }

        /// <summary>
        /// Closes the current project through the stored controller only when the user aborted the
        /// dialog. Otherwise this handler does nothing.
        /// </summary>
        void WorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            if (Form.Aborted)
            {
                Form.HideProgressForm();
                Project.CloseProject(WorkAreaServiceClient.Service.CurrentProject);
            }
        }
    }
}
