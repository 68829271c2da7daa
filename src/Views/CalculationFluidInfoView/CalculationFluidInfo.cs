/*
 * Presents a selected fluid node as display strings for a calculation's fluid info panel, and
 * attaches validation errors through the inherited error-info mechanism. SetFluid stores the node
 * and a fallback message. Every property first checks IsFluidNull and, with no usable node,
 * returns empty text, or the fallback message for Fluid. Saved classifies the node's persistence
 * state and drives SortedPositionIndex and IsTempFluid. SetPropertyErrorCore checks EOS and
 * PolarCompModel against the current simulation settings.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using Garnetra.SmartClient.Foundational.FluidUtility.Interface.AuditTrail;
using Garnetra.SmartClient.Infrastructure.Framework.Model;

namespace Garnetra.SmartClient.Business.Navigation.Views.CalculationFluidInfoView {
    public class CalculationFluidInfo : NotifyDataErrorInfo {
        IFluidNode _fluidNode;
        string _noFluidSelectedMessage;
        /// <summary>
        /// Call this before reading any property. A null node is accepted: Fluid then shows the
        /// message and the other properties are blank.
        /// </summary>
        public void SetFluid(IFluidNode fluidNode, string noFluidSelectedMessage = "A fluid composition must be selected") {
            _fluidNode = fluidNode;
            this._noFluidSelectedMessage = noFluidSelectedMessage;
        }
        public bool IsFluidSet() {
            return !IsFluidNull();
        }
        public string SortedPositionIndex {
            get {
                if (!IsFluidNull()) {
                    // Only an unsaved fluid ("No") loses its index. "Temp" and "Yes" do not
                    // contain "No", so temporary and saved fluids both show it.
                    return Saved.Contains("No") ? string.Empty : _fluidNode.SortedPositionIndex.ToString();
                }
                return string.Empty;
            }
        }
        public string Fluid {
            get {
                if (!IsFluidNull()) {
                    return _fluidNode.CharacterizedFluid.Properties.FluidIdTextForFluidIndicator;
                }
                return _noFluidSelectedMessage;
            }
        }
        public string NumberOfComponents {
            get {
                if (!IsFluidNull()) {
                    return _fluidNode.CharacterizedFluid.NumberOfComponents.ToString();
                }
                return string.Empty;
            }
        }
        public string Saved {
            get {
                if (IsFluidNull()) {
                    return string.Empty;
                }
                if (_fluidNode.TemporaryFluid) {
                    return "Temp";
                }
                // A fluid is "Yes" only if no temporary characterized fluid exists and
                // CharacterizedFluid equals Fluid. Any other non-temporary case is "No".
                if (!_fluidNode.HasTemporaryCharFluid && _fluidNode.CharacterizedFluid == _fluidNode.Fluid) {
                    return "Yes";
                }
                return "No";

            }
        }
        public string PVTTuned {
            get {
                if (!IsFluidNull()) {
                    return _fluidNode.CharacterizedFluid.Properties.IsPVTTuned ? "Yes" : "No";
                }
                return string.Empty;
            }
        }
        public string ViscTuned {
            get {
                if (!IsFluidNull()) {
                    return Foundational.FluidUtility.Interface.Services.FluidInformationProviderServiceClient.Service.InformationProvider.ViscosityModelTunedText(_fluidNode.CharacterizedFluid.Properties);
                }
                return string.Empty;
            }
        }
        public string EOS {
            get {
                if (!IsFluidNull()) {
                    return _fluidNode.CharacterizedFluid.Properties.EquationOfStateText;
                }
                return string.Empty;
            }
        }
        public string PolarCompModel {
            get {
                if (!IsFluidNull()) {
                    return _fluidNode.CharacterizedFluid.Properties.PolarCompsModelText;
                }
                return string.Empty;
            }
        }

        public bool IsTempFluid {
            get {
                return Saved == "Temp";
            }
        }

        /// <summary>
        /// A node whose characterization failed is treated like no node, so no property reads its
        /// CharacterizedFluid.
        /// </summary>
        bool IsFluidNull() {
            return _fluidNode == null || _fluidNode.CharacterizationFailed;
        }

        /// <summary>
        /// The base errors are kept, and this class's checks are added only when a usable fluid is
        /// present.
        /// </summary>
        protected override void SetPropertyErrorCore(string propertyName, IErrorInfoHandler info) {
            base.SetPropertyErrorCore(propertyName, info);
            if (IsFluidNull()) {
                return;
            }
            string errorMessage = string.Empty;
            if (propertyName == "EOS") {
                errorMessage = Foundational.FluidUtility.Interface.Services.FluidValidatorServiceClient.Service.PropertyValidator.GetEOSErrorText(_fluidNode.CharacterizedFluid, Module.CurrentSimulationSettings.EquationOfStateBase, validateFluidCustomProperties: true);
                // The component-level check runs only if the property-level check found nothing,
                // so the two messages are never combined.
                if (string.IsNullOrEmpty(errorMessage)) {
                    errorMessage = Foundational.FluidUtility.Interface.Services.FluidValidatorServiceClient.Service.ComponentValidator.GetEosErrorText(_fluidNode.CharacterizedFluid, Module.CurrentSimulationSettings.EquationOfStateBase);
                } else {
                    errorMessage += System.Environment.NewLine + "To assign a different EoS to current Fluid save it in database and edit EoS";
                }
            } else if (propertyName == "PolarCompModel") {
                errorMessage = Foundational.FluidUtility.Interface.Services.FluidValidatorServiceClient.Service.ComponentValidator.GetPolarCompsErrorText(_fluidNode.CharacterizedFluid, Module.CurrentSimulationSettings.PolarCompsModel);
            }
            // An empty message, which includes every other property name, adds no error entry.
            if (!string.IsNullOrEmpty(errorMessage)) {
                info.AddErrorInfo(errorMessage, ErrorType.Critical);
            }
        }
    }
}
