// Example host: does the host program's part in starting the Navigation module, and no more.
using System;
using System.Linq;
using System.Windows.Forms;
using CABDevExpress;
using CABDevExpress.Workspaces;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;
using Garnetra.SmartClient.Business.Navigation;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Settings;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Win32;

namespace Shell
{
    public class ShellForm : Form
    {
        readonly WorkItem root = new WorkItem();

        public ShellForm(string database)
        {
            TheDataBaseToOpenFromStart = database;
            IsMdiContainer = true;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            var ribbon = new RibbonControl();
            Controls.Add(ribbon);
            root.Items.Add(ribbon, "MainRibbonControl");
            var menu = ribbon.ApplicationMenu;
            menu.BeforePopup += (s, e) => Fire("BeforeMRUListPopup");
            root.UIExtensionSites.RegisterSite("ApplicationMenu", new Adapter(i => menu.ItemLinks.Add((BarItem)i), i => menu.ItemLinks.Remove((BarItem)i)));
            root.UIExtensionSites.RegisterSite("RecentProjects", new Adapter(i => menu.RightPane.Controls.Add((Control)i), i => menu.RightPane.Controls.Remove((Control)i)));
            root.Workspaces.Add(new DockManagerWorkspace(new CustomDockManager(this)), "DockWorkspace");
            root.Workspaces.Add(new MdiWorkspace(this), "MdiWorkspace");
            root.Workspaces.Add(new WindowWorkspace(this), "ModalWindows");
            HostServices.Setup(root);
            OutputHostServices.Setup(root);

            var explorer = new BarButtonItem { Caption = "Fluid Explorer", Description = "Show the fluid explorer (Ctrl + D)" };
            root.Commands["ShowFluidExplorer"].AddInvoker(explorer, "ItemClick");
            var settings = root.Items.Get<ISimulationSettingsManager>("SimulationSettings");
            var eos = Choice("EoS", settings.EquationOfState, v => settings.EquationOfState = v);
            var polar = Choice("Polar model", settings.PolarCompsModel, v => settings.PolarCompsModel = v);
            var page = new RibbonPage("Home");
            page.Groups.Add(Group("Fluids", explorer));
            page.Groups.Add(Group("Simulation Settings", eos, polar));
            ribbon.Pages.Add(page);

            root.Items.AddNew<Module>().Load();
            SystemEvents.SessionEnding += (s, e) => Fire("ForceShutDown");
        }

        public string TheDataBaseToOpenFromStart { get; private set; }

        public bool InTestMode
        {
            get { return false; }
        }

        public void PromptForClose(FormClosingEventArgs e)
        {
            e.Cancel = GarnetraMessageBox.Show("Do you want to exit?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return ShortCutHelperServiceClient.Service.HandleShortcut(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        void Fire(string topic)
        {
            root.EventTopics[topic].Fire(this, EventArgs.Empty, root, PublicationScope.Global);
        }

        static BarEditItem Choice<T>(string caption, T value, Action<T> set)
        {
            var combo = new RepositoryItemComboBox();
            combo.Items.AddRange(Enum.GetValues(typeof(T)).Cast<object>().ToArray());
            var item = new BarEditItem { Caption = caption, Edit = combo, EditValue = value };
            item.EditValueChanged += (s, e) => set((T)item.EditValue);
            return item;
        }

        static RibbonPageGroup Group(string text, params BarItem[] items)
        {
            var group = new RibbonPageGroup(text);
            foreach (var item in items)
            {
                group.ItemLinks.Add(item);
            }
            return group;
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ShellForm(args.FirstOrDefault()));
        }
    }

    class Adapter : IUIElementAdapter
    {
        readonly Action<object> add;
        readonly Action<object> remove;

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
}
