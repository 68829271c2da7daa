/*
 * Drives the real shell window on a single UI thread so the tests can use it like a user would. Ui
 * owns that thread: every test step is marshalled onto it, and a step that hangs fails instead of
 * blocking the run. Host starts the shell once per process and keeps its work items, controller
 * and settings in static fields, which every test shares. Reset puts that shared state back before
 * each test. Message boxes are answered from a queue, and modal dialogs are driven by timers that
 * run on the same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using Garnetra.SmartClient.Business.Navigation;
using Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings;
using Garnetra.SmartClient.Foundational.UI.PVTsim.UserControls;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.Model.Data.Lists;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Business.Navigation.Tests
{
    // One UI thread with a message loop runs every test body.
    static class Ui
    {
        /// <summary>
        /// Hidden control whose handle lives on the UI thread. Its BeginInvoke queues work onto
        /// that thread, and its InvokeRequired tells whether the caller is already there.
        /// </summary>
        static Control marshal;

        /// <summary>
        /// Runs once, before the first member of Ui is used, so the UI thread exists before any
        /// test step runs.
        /// </summary>
        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Control m = null;
            var thread = new Thread(() =>
            {
                m = new Control();
                // Forces the handle to be created on this thread; without a handle, BeginInvoke
                // and InvokeRequired could not route calls to it.
                m.CreateControl();
                ready.Set();
                // A message loop with no main form keeps running until the process ends;
                // IsBackground lets the test process exit anyway.
                Application.Run();
            }) { IsBackground = true };
            // Windows Forms controls and common file dialogs require a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the control exists, so marshal is never null when Run is first called.
            ready.WaitOne();
            marshal = m;
        }

        // A step that hangs (e.g. in a modal form nobody answers) fails after 30 s; its modal forms are then closed.
        public static void Run(Action action)
        {
            // Nested calls, such as Key inside a Run body, execute inline; queueing them and
            // waiting would deadlock, because the UI thread would wait on itself.
            if (!marshal.InvokeRequired)
            {
                action();
                return;
            }
            Exception error = null;
            // The exception is caught inside the delegate and stored, so it reaches the test
            // thread instead of the message loop.
            var call = marshal.BeginInvoke(new Action(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            }));
            if (!call.AsyncWaitHandle.WaitOne(30000))
            {
                // Posted without waiting. Closing the open modal forms unwinds their ShowDialog
                // calls, so the blocked step can finish and the thread is free for the next test.
                marshal.BeginInvoke(new Action(() => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close())));
                throw new TimeoutException();
            }
            // ExceptionDispatchInfo keeps the original type and stack trace, so callers can assert
            // on the exact exception the step threw.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs f on the UI thread and hands its result back through the captured local.
        /// </summary>
        public static T Get<T>(Func<T> f)
        {
            var r = default(T);
            Run(() => r = f());
            return r;
        }

        public static void Until(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms intervals, about 10 seconds in all; the assertion
            // after the loop evaluates the condition once more.
            for (int i = 0; i < 200 && !Get(condition); i++)
                Thread.Sleep(50);
            Assert.True(Get(condition), "timed out");
        }
    }

    static class Host
    {
        /// <summary>
        /// Set by Start through reflection; a non-null Root also marks the shell as already
        /// started.
        /// </summary>
        public static WorkItem Root, ModuleItem;
        public static ShellForm MainForm;
        public static ProjectController Pc;
        public static string DemoText;
        public static string StartedWith, StartTitle;
        /// <summary>
        /// Text of every message box shown, in the order shown, filled by Answer.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Answers handed out one per message box; once empty, each box gets OK.
        /// </summary>
        static readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        /// <summary>
        /// WithDialog timers; Reset disposes them so one that never found a form cannot answer a
        /// dialog in a later test.
        /// </summary>
        static readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

        /// <summary>
        /// Including the process id keeps parallel test processes out of each other's folders.
        /// </summary>
        public static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "navtest" + System.Diagnostics.Process.GetCurrentProcess().Id);

        static readonly string DemoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo", "Demo.nfdb");

        public static WorkAreaService Ws => WorkAreaServiceClient.Service;

        public static IFluidCache Cache => Ws.CurrentFluidCache;

        /// <summary>
        /// These lookups run on every access, so they always return whatever the work items hold
        /// now.
        /// </summary>
        public static ISimulationSettingsManager Settings => Root.Items.Get<ISimulationSettingsManager>("SimulationSettings");

        public static FluidsExplorer Explorer => ModuleItem.Items.Get<FluidsExplorer>("FluidExplorer");

        public static OutputExplorer OutputView => (OutputExplorer)Root.Items["OutputExplorer"];

        public static void Start()
        {
            if (Root != null)
                return;
            // Every Db copy lives under TempRoot, so deleting it recursively on unload removes
            // them all.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(TempRoot, true);
            // Mono's file dialog hangs when the last folder it remembers from an earlier run is gone.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config"));
            // Read once, so Reset can rewrite the demo database after a test has changed it.
            DemoText = File.ReadAllText(DemoPath);
            Ui.Run(() =>
            {
                // From here on, message boxes return Answer's result instead of waiting for a
                // user.
                GarnetraMessageBox.TestAnswer = Answer;
                NavigationUserSettings.Instance.RecentlyOpenedDatabases = new RoundStack<string>(10);
                MainForm = new ShellForm(null);
                // The shell's root work item is private; it is read by field name.
                Root = (WorkItem)Field(MainForm, "root");
                MainForm.Show();
                // The module's work item is reached through the presenter of the single info view
                // docked in DockWorkspace.
                var info = Root.Workspaces["DockWorkspace"].SmartParts.OfType<CalculationFluidInfoView>().Single();
                ModuleItem = ((CalculationFluidInfoViewPresenter)Field(info, "_presenter")).WorkItem;
                Pc = (ProjectController)Field(ModuleItem.Items.FindByType<ModuleController>().Single(), "projectController");
            });
            // The demo database opens asynchronously after Show, so Start waits for a current
            // project.
            Ui.Until(() => Ws.CurrentProject != null);
            Ui.Run(() =>
            {
                // Saved here because Reset closes the demo before any test body runs.
                StartedWith = Ws.CurrentProject.DatabaseFileInfo.FullName;
                StartTitle = MainForm.Text;
            });
        }

        // Back to no database, no output, default settings, empty recent list and no queued answers.
        public static void Reset()
        {
            // Starts the shell on first use, so every test may call Reset first.
            Start();
            Ui.Run(() =>
            {
                // Timers go first, so none can fire while the rest of the state is restored.
                timers.ForEach(t => t.Dispose());
                timers.Clear();
                answers.Clear();
                // Set again in case a test replaced the hook.
                GarnetraMessageBox.TestAnswer = Answer;
                foreach (var part in Root.Workspaces["ModalWindows"].SmartParts)
                    Root.Workspaces["ModalWindows"].Close(part);
                // The project is closed before the demo file is rewritten, and the output,
                // settings and recent list are cleared after that.
                if (Ws.CurrentProject != null)
                    Ws.CloseProject(Ws.CurrentProject.ID);
                File.WriteAllText(DemoPath, DemoText);
                OutputServiceClient.Service.ClearOutput();
                Settings.EquationOfState = EquationOfState.SRK;
                Settings.PolarCompsModel = PolarCompsModel.Classical;
                NavigationUserSettings.Instance.RecentlyOpenedDatabases = new RoundStack<string>(10);
                NavigationUserSettings.Instance.OutputExplorerGroupBy = GroupOutputSelector.GroupByTopic;
                Messages.Clear();
            });
        }

        static DialogResult Answer(string text)
        {
            Messages.Add(text);
            // Example: after Say(Yes, No), the first box gets Yes, the second No, and every later
            // box OK.
            return answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
        }

        public static void Say(params DialogResult[] results)
        {
            foreach (var r in results)
                answers.Enqueue(r);
        }

        // A copy of the demo database in a new folder, optionally with another database version.
        public static string Db(string version = "3.0", string name = "Test.nfdb")
        {
            // A fresh GUID folder per call means files named the same, such as Test.nfdb, never
            // collide.
            var dir = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            // Only the version attribute in front of Name changes, so Db("2.0") writes
            // Version="2.0"; the default "3.0" leaves the text as it is.
            File.WriteAllText(path, DemoText.Replace(" Version=\"3.0\" Name=", " Version=\"" + version + "\" Name="));
            return path;
        }

        public static void Open(string path)
        {
            // Opens directly through the controller, without a file dialog.
            Ui.Run(() => Pc.OpenProject(path));
        }

        public static RoundStack<string> Recent => NavigationUserSettings.Instance.RecentlyOpenedDatabases;

        public static List<IOutputItem> Outputs => OutputServiceClient.Service.GetAllOutput().ToList();

        /// <summary>
        /// Outputs is read inside Ui.Get, so the output service is always queried on the UI thread.
        /// </summary>
        public static List<Guid> OutputIds => Ui.Get(() => Outputs.Select(o => o.Id).ToList());

        public static List<object> Windows => Ui.Get(() => Parts("MdiWorkspace"));

        /// <summary>
        /// Cast throws if the site holds any item that is not an AppMenuFileLabel.
        /// </summary>
        public static IEnumerable<AppMenuFileLabel> Labels => Root.UIExtensionSites["RecentProjects"].Cast<AppMenuFileLabel>();

        public static void Key(Keys keys)
        {
            Ui.Run(() => ShortCutHelperServiceClient.Service.HandleShortcut(keys));
        }

        public static List<object> Parts(string workspace) => Root.Workspaces[workspace].SmartParts.ToList();

        public static IFluidNode Fluid(string name) => Cache.GetFluidList().First(f => f.Name == name);

        public static void Fire(string topic, EventArgs e = null)
        {
            // Published globally with the main form as sender; a null argument becomes
            // EventArgs.Empty.
            Root.EventTopics[topic].Fire(MainForm, e ?? EventArgs.Empty, Root, PublicationScope.Global);
        }

        public static void Exec(string command)
        {
            Ui.Run(() => Root.Commands[command].Execute());
        }

        /// <summary>
        /// Searches all descendants; when nothing matches, the [0] index throws.
        /// </summary>
        public static T Find<T>(Control c, string name) where T : Control => (T)c.Controls.Find(name, true)[0];

        public static FluidExplorerControl Tree => Find<FluidExplorerControl>(Explorer, "FluidsTreeList");

        /// <summary>
        /// Reads a non-public instance field declared on the object's own runtime type.
        /// </summary>
        public static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static void Raise(Control c, string method, EventArgs e)
        {
            // Invokes a protected Control handler such as OnMouseClick by name, because user input
            // cannot be simulated through public members.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        public static void Click(Control c, int x = 5, int y = 5)
        {
            // A single left click, by default at (5, 5) in the control's own coordinates.
            Raise(c, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Depth-first, with the control itself first, then its children and their descendants.
        /// </summary>
        public static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        public static bool IsOpen(string path) => Ui.Get(() => Ws.IsProjectOpen(new FileInfo(path)));

        // Runs the action on the UI thread; the step answers the first modal form that opens.
        public static void WithDialog(Action action, Action<Form> step)
        {
            Ui.Run(() =>
            {
                // Created on the UI thread before action runs, so it ticks inside the modal loop
                // that action starts.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The last visible modal form is the innermost dialog.
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (form != null)
                    {
                        // Stopped before step runs, so step handles only the first form found.
                        timer.Stop();
                        step(form);
                    }
                };
                // Tracked so Reset can dispose a timer that never saw a form.
                timers.Add(timer);
                timer.Start();
                action();
            });
        }

        // Types the path into a file dialog and presses Save or Open.
        public static Action<Form> FileDialog(string path)
        {
            return f =>
            {
                // In the file dialog, the combo box with DropDown style is the editable file-name
                // box.
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                // Matched by caption, so this works for both save and open dialogs.
                All(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }
    }

    public abstract class HostTest
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test starts from the Reset state.
        /// </summary>
        protected HostTest()
        {
            Host.Reset();
        }
    }
}
