/*
 * Shows the current calculation fluid as a row of wrapping labels beside a column of buttons, with
 * every button click forwarded to the presenter. The presenter is injected through the Presenter
 * setter, which also points it back at this view. The presenter must be set before the control
 * loads, because OnLoad calls it straight away. The data to show is stored by
 * SetCalculationFluidInfo, and UpdateView then redraws labels, error texts and button states from
 * it. When the labels wrap, the layout handler resizes the enclosing host so the bar stays as tall
 * as its content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Garnetra.SmartClient.Business.Navigation.CalculationFluidInfoView
{
    /// <summary>
    /// Bar showing the fluid used for calculations, with its EoS and polar model errors and
    /// buttons to view, edit, save or keep it and to open the fluid explorer.
    /// </summary>
    [SmartPart]
    public partial class CalculationFluidInfoView : XtraUserControl, ICalculationFluidInfoView
    {
        private CalculationFluidInfoViewPresenter _presenter;

        private CalculationFluidInfo _calculationFluidInfo;

        /// <summary>
        /// ObjectBuilder creates a new presenter for each view; the setter wires the back-reference
        /// so the presenter can call SetCalculationFluidInfo and UpdateView.
        /// </summary>
        [CreateNew]
        public CalculationFluidInfoViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        public CalculationFluidInfoView()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            _presenter.OnViewReady();
            base.OnLoad(e);

            if (ParentForm != null)
            {
                // The close hook is attached only if the control already sits on a form when it
                // loads.
                ParentForm.FormClosed += (sender, args) => _presenter.OnCloseView();
            }
        }

        public void SetCalculationFluidInfo(CalculationFluidInfo calculationFluidInfo)
        {
            _calculationFluidInfo = calculationFluidInfo;
        }

        public void UpdateView()
        {
            // Nothing is drawn until SetCalculationFluidInfo has supplied data.
            if (_calculationFluidInfo == null)
                return;

            bool containsFluid = _presenter.ContainsFluid;
            // Without a fluid the Fluid text is the hint on what to do, shown on its own.
            FluidLabel.Text = containsFluid ? "Fluid: " + _calculationFluidInfo.Fluid : _calculationFluidInfo.Fluid;
            ShowValue(PositionLabel, "No.", _calculationFluidInfo.SortedPositionIndex, containsFluid);
            ShowValue(ComponentsLabel, "Components", _calculationFluidInfo.NumberOfComponents, containsFluid);
            ShowValue(SavedLabel, "Saved", _calculationFluidInfo.Saved, containsFluid);
            ShowValue(PVTTunedLabel, "PVT tuned", _calculationFluidInfo.PVTTuned, containsFluid);
            ShowValue(ViscTunedLabel, "Visc. tuned", _calculationFluidInfo.ViscTuned, containsFluid);
            ShowValue(EOSLabel, "EoS", _calculationFluidInfo.EOS, containsFluid);
            ShowValue(PolarCompModelLabel, "Polar model", _calculationFluidInfo.PolarCompModel, containsFluid);
            ShowError(EOSErrorLabel, "EOS");
            ShowError(PolarCompModelErrorLabel, "PolarCompModel");

            ViewButton.Enabled = containsFluid;
            EditButton.Enabled = containsFluid;
            // Save is enabled only when Saved is exactly "No", so "Yes" or an empty value both
            // leave it disabled.
            SaveButton.Enabled = containsFluid && _calculationFluidInfo.Saved == "No";
            MakePermanentButton.Enabled = containsFluid && _calculationFluidInfo.IsTempFluid;
        }

        private static void ShowValue(Label label, string caption, string value, bool visible)
        {
            label.Text = caption + ": " + value;
            // A label is hidden when there is no fluid or its value is null or empty, so the flow
            // panel closes up the gap.
            label.Visible = visible && !string.IsNullOrEmpty(value);
        }

        // The first line of the error shows beside the value, the whole text as its tooltip.
        private void ShowError(Label errorLabel, string propertyName)
        {
            // A null ErrorText counts as no error; for "Bad value\nDetails", the label shows "Bad
            // value" and the tooltip shows both lines.
            string error = _calculationFluidInfo.GetPropertyError(propertyName).ErrorText ?? string.Empty;
            errorLabel.Text = error.Split('\n')[0].Trim();
            errorLabel.Visible = error.Length > 0;
            ErrorToolTip.SetToolTip(errorLabel, error);
        }

        // The labels wrap; the bar's dock panel takes the height they need at its width.
        private void InfoFlowPanel_Layout(object sender, LayoutEventArgs e)
        {
            if (Parent == null)
                return;
            // Asking for the preferred size with height 0 fixes the width and leaves the height
            // free, which gives the wrapped height; the buttons' height is a floor.
            int height = Math.Max(InfoFlowPanel.GetPreferredSize(new Size(InfoFlowPanel.Width, 0)).Height, ButtonsFlowPanel.PreferredSize.Height);
            // Only the difference is applied: a bar that is 30 high but needs 52 grows its
            // grandparent by 22.
            Parent.Parent.Height += height - Height;
        }

        private void ViewButton_Click(object sender, EventArgs e)
        {
            _presenter.ViewFluid();
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            _presenter.EditFluid();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            _presenter.SaveFluid();
        }

        private void MakePermanentButton_Click(object sender, EventArgs e)
        {
            _presenter.MakeFluidPermanent();
        }

        private void FluidExplorerButton_Click(object sender, EventArgs e)
        {
            _presenter.ShowFluidExplorer();
        }
    }
}
