using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CABDevExpress;
using CABDevExpress.Workspaces;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Garnetra.SmartClient.Business.Navigation;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView;
using Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Garnetra.SmartClient.Infrastructure.Framework.Model.Data.Lists;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.CompositeUI.WinForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Business.Navigation.Tests
{
    public class TestShell : Form
    {
        public string TheDataBaseToOpenFromStart { get; set; }

        public bool InTestMode
        {
            get { return false; }
        }

        public void PromptForClose(FormClosingEventArgs e)
        {
            e.Cancel = GarnetraMessageBox.Show("Do you want to exit?", MessageBoxButtons.YesNo) == DialogResult.No;
        }
    }

    class Adapter : IUIElementAdapter
    {
        readonly Action<object> add, remove;

        public Adapter(Action<object> add, Action<object> remove)
        {
            this.add = add;
            this.remove = remove;
        }

        public object Add(object uiElement)
        {
            add(uiElement);
            return uiElement;
        }

        public void Remove(object uiElement)
        {
            remove(uiElement);
        }
    }

    // One UI thread with a message loop runs every test body.
    static class Ui
    {
        static Control marshal;

        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Control m = null;
            var thread = new Thread(() =>
            {
                m = new Control();
                m.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            marshal = m;
        }

        public static void Run(Action action)
        {
            Exception error = null;
            marshal.Invoke(new Action(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Get<T>(Func<T> f)
        {
            var r = default(T);
            Run(() => r = f());
            return r;
        }

        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !Get(condition); i++)
                Thread.Sleep(50);
            Assert.True(Get(condition), "timed out");
        }
    }

    static class Host
    {
        public static WorkItem Root, ModuleItem;
        public static TestShell Shell;
        public static ProjectController Pc;
        public static byte[] DemoBytes;
        public static string StartedWith, StartTitle;
        public static readonly List<string> Messages = new List<string>();
        static readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        static readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

        public static WorkAreaService Ws
        {
            get { return WorkAreaServiceClient.Service; }
        }

        public static IFluidCache Cache
        {
            get { return Ws.CurrentFluidCache; }
        }

        public static ISimulationSettingsManager Settings
        {
            get { return Root.Items.Get<ISimulationSettingsManager>("SimulationSettings"); }
        }

        public static FluidsExplorer Explorer
        {
            get { return ModuleItem.Items.Get<FluidsExplorer>("FluidExplorer"); }
        }

        public static OutputExplorer OutputView
        {
            get { return (OutputExplorer)Root.Items["OutputExplorer"]; }
        }

        public static void Start()
        {
            if (Root != null)
                return;
            DemoBytes = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo", "Demo.nfdb"));
            Ui.Run(() =>
            {
                GarnetraMessageBox.TestAnswer = Answer;
                NavigationUserSettings.Instance.RecentlyOpenedDatabases = new RoundStack<string>(10);
                Root = new WorkItem();
                Shell = new TestShell { Width = 1200, Height = 900 };
                var ribbon = new RibbonControl();
                Shell.Controls.Add(ribbon);
                Root.Items.Add(ribbon, "MainRibbonControl");
                var menu = ribbon.ApplicationMenu;
                Root.UIExtensionSites.RegisterSite("ApplicationMenu", new Adapter(i => menu.ItemLinks.Add((BarItem)i), i => menu.ItemLinks.Remove((BarItem)i)));
                Root.UIExtensionSites.RegisterSite("RecentProjects", new Adapter(i => menu.RightPane.Controls.Add((Control)i), i => menu.RightPane.Controls.Remove((Control)i)));
                Root.Workspaces.Add(new DockManagerWorkspace(new CustomDockManager(Shell)), "DockWorkspace");
                Root.Workspaces.Add(new MdiWorkspace(Shell), "MdiWorkspace");
                Root.Workspaces.Add(new WindowWorkspace(Shell), "ModalWindows");
                HostServices.Setup(Root);
                OutputHostServices.Setup(Root);
                Root.Items.AddNew<Garnetra.SmartClient.Business.Navigation.Module>().Load();
                Shell.Show();
                var info = Root.Workspaces["DockWorkspace"].SmartParts.OfType<CalculationFluidInfoView>().Single();
                ModuleItem = ((CalculationFluidInfoViewPresenter)Field(info, "_presenter")).WorkItem;
                Pc = (ProjectController)Field(ModuleItem.Items.FindByType<ModuleController>().Single(), "projectController");
            });
            Ui.Until(() => Ws.CurrentProject != null);
            Ui.Run(() =>
            {
                StartedWith = Ws.CurrentProject.DatabaseFileInfo.FullName;
                StartTitle = Shell.Text;
            });
        }

        // Back to no database, no output, default settings, empty recent list and no queued answers.
        public static void Reset()
        {
            Start();
            Ui.Run(() =>
            {
                timers.ForEach(t => t.Dispose());
                timers.Clear();
                answers.Clear();
                GarnetraMessageBox.TestAnswer = Answer;
                foreach (var part in Root.Workspaces["ModalWindows"].SmartParts)
                    Root.Workspaces["ModalWindows"].Close(part);
                if (Ws.CurrentProject != null)
                    Ws.CloseProject(Ws.CurrentProject.ID);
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
            var dir = Path.Combine(Path.GetTempPath(), "navtest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, DemoBytes);
            File.WriteAllText(path, File.ReadAllText(path).Replace(" Version=\"3.0\" Name=", " Version=\"" + version + "\" Name="));
            return path;
        }

        public static void Open(string path)
        {
            Ui.Run(() => Pc.OpenProject(path));
        }

        public static List<object> Parts(string workspace)
        {
            return Root.Workspaces[workspace].SmartParts.ToList();
        }

        public static IFluidNode Fluid(string name)
        {
            return Cache.GetFluidList().First(f => f.Name == name);
        }

        public static void Fire(string topic)
        {
            Root.EventTopics[topic].Fire(Shell, EventArgs.Empty, Root, PublicationScope.Global);
        }

        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static void Click(Control c, int x = 5, int y = 5)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        public static IEnumerable<Control> All(Control c)
        {
            return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));
        }

        // Each step answers the next modal form that opens (call on the UI thread before opening it).
        public static void OnDialogs(params Action<Form>[] steps)
        {
            var done = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var i = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !done.Contains(f));
                if (form == null)
                    return;
                done.Add(form);
                if (++i == steps.Length)
                    timer.Stop();
                steps[i - 1](form);
            };
            timers.Add(timer);
            timer.Start();
        }

        // Types the path into a file dialog and presses Save or Open.
        public static Action<Form> FileDialog(string path)
        {
            return f =>
            {
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }
    }

    public abstract class HostTest
    {
        protected HostTest()
        {
            Host.Reset();
        }
    }
}
