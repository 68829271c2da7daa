// Stand-in for the host program's fluid service and fluid window (a plain form listing a fluid's facts and components).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.UI;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.Services;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Garnetra.SmartClient.Foundational.FluidUi.Interface.UI
{
    // Shows one fluid; when editable, OK writes name, description, EoS and components back to the fluid.
    public class FluidWindow : UserControl
    {
        readonly IFluidUi fluid;
        readonly TextBox name = new TextBox { Dock = DockStyle.Top };
        readonly TextBox description = new TextBox { Dock = DockStyle.Top };
        readonly ComboBox equationOfState = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly DataGridView components = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };

        public FluidWindow(IFluidUi fluid, bool readOnly)
        {
            this.fluid = fluid;
            Size = new Size(480, 460);
            var p = fluid.Properties;
            name.Text = p.FluidName;
            description.Text = p.FluidDescriptionText;
            equationOfState.Items.AddRange(Enum.GetNames(typeof(EquationOfState)));
            equationOfState.SelectedItem = p.EquationOfState.ToString();
            var facts = new Label
            {
                Dock = DockStyle.Top,
                Height = 36,
                Text = string.Format("Polar model: {0}   PVT tuned: {1}   Viscosity tuned: {2}\nCharacterized: {3}   Components: {4}   Version: {5}", p.PolarCompsModelText,
                    p.IsPVTTuned ? "Yes" : "No", FluidInformationProviderServiceClient.Service.InformationProvider.ViscosityModelTunedText(p),
                    p.IsCharacterized ? "Yes" : "No", fluid.NumberOfComponents, p.FluidVersion)
            };
            components.Columns.Add("Name", "Component");
            components.Columns.Add("MolePercent", "Mol %");
            components.Columns.Add("MolarWeight", "Mol. weight");
            components.Columns.Add("Pseudo", "Pseudo");
            foreach (var c in fluid.Components)
                components.Rows.Add(c.Name, c.MolePercent.ToString(CultureInfo.InvariantCulture), c.MolarWeight.ToString(CultureInfo.InvariantCulture), c.Pseudo ? "Yes" : "");
            components.Columns[0].ReadOnly = components.Columns[3].ReadOnly = true;
            components.ReadOnly = name.ReadOnly = description.ReadOnly = readOnly;
            equationOfState.Enabled = !readOnly;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = readOnly ? "Close" : "Cancel" };
            close.Click += (s, e) => Closing(false);
            buttons.Controls.Add(close);
            if (!readOnly)
            {
                var ok = new Button { Text = "OK" };
                ok.Click += (s, e) => Closing(true);
                buttons.Controls.Add(ok);
            }
            Controls.Add(components);
            Controls.Add(facts);
            Controls.Add(equationOfState);
            Controls.Add(description);
            Controls.Add(name);
            Controls.Add(buttons);
            Text = (readOnly ? "View fluid - " : "Edit fluid - ") + p.FluidName;
        }

        public event EventHandler Accepted;

        void Closing(bool accept)
        {
            if (accept)
            {
                var values = new double[components.Rows.Count, 2];
                for (var i = 0; i < components.Rows.Count; i++)
                {
                    for (var j = 0; j < 2; j++)
                    {
                        if (!double.TryParse(Convert.ToString(components.Rows[i].Cells[j + 1].Value), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i, j]) || values[i, j] < 0)
                        {
                            GarnetraMessageBox.Show(string.Format("Invalid value for component {0}", fluid.Components[i].Name));
                            return;
                        }
                    }
                }
                fluid.Properties.FluidName = name.Text;
                fluid.Properties.FluidDescriptionText = description.Text;
                fluid.Properties.EquationOfState = (EquationOfState)Enum.Parse(typeof(EquationOfState), (string)equationOfState.SelectedItem);
                for (var i = 0; i < fluid.Components.Count; i++)
                {
                    fluid.Components[i].MolePercent = values[i, 0];
                    fluid.Components[i].MolarWeight = values[i, 1];
                }
                if (Accepted != null) Accepted(this, EventArgs.Empty);
            }
            var form = FindForm();
            if (form != null) form.Close();
        }
    }
}

namespace Garnetra.SmartClient.Foundational.FluidUi.Interface.Services
{
    public static class FluidServiceClient
    {
        public static FluidService Service { get; set; }
    }

    public class FluidService
    {
        readonly WorkItem root;
        FluidWindow editWindow;

        public FluidService(WorkItem root)
        {
            this.root = root;
        }

        public bool EditingFluid
        {
            get { return editWindow != null; }
        }

        // Makes the fluid the calculation fluid and opens it (for editing unless readOnly).
        public void ShowFluid(IFluidUi fluid, bool readOnly)
        {
            if (fluid == null) return;
            WorkAreaServiceClient.Service.CurrentFluidCache.SetCurrentFluid(fluid.Guid, false);
            Open(fluid, readOnly);
        }

        public void ViewFluid(IFluidUi fluid)
        {
            if (fluid != null) Open(fluid, true);
        }

        public void ShowCalculationCharacterizedFluid(bool readOnly)
        {
            var fluid = WorkAreaServiceClient.Service.CurrentCharacterizedFluid;
            if (fluid == null)
                GarnetraMessageBox.Show("No fluid is selected for calculations.");
            else
                Open(fluid, readOnly);
        }

        public CommonEoSInfo CreateCommonEoSLumpingInfo(CommonEoSInfo commonEoSInfo)
        {
            return new CommonEoSInfo(commonEoSInfo.EquationOfState, commonEoSInfo.Components);
        }

        void Open(IFluidUi fluid, bool readOnly)
        {
            if (!readOnly && editWindow != null)
            {
                GarnetraMessageBox.Show("Another fluid is already being edited. Please close that window and retry.");
                return;
            }
            var window = new FluidWindow(fluid, readOnly);
            if (!readOnly)
            {
                editWindow = window;
                window.Disposed += (s, e) => editWindow = null;
                window.Accepted += (s, e) => Edited(fluid);
            }
            root.Workspaces["ModalWindows"].Show(window, new SmartPartInfo(window.Text, fluid.Properties.FluidDescriptionText));
        }

        static void Edited(IFluidUi fluid)
        {
            var cache = WorkAreaServiceClient.Service.CurrentFluidCache as FluidCache;
            if (cache != null) cache.FluidEdited(fluid);
        }
    }
}
