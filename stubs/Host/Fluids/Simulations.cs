// Stand-in for the host program's simulation service: export results, the fluid mix check and the add-to-Common-EoS run.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Garnetra.GenericPvtPack.DataStructures.Pure;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Basic;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Data;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Enumerations;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.Basic;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.ViewLevel.Export;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations.FluidManagement;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Infrastructure.Framework.Model;

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.ViewLevel.Export
{
    public class CreateExportResult
    {
        public string FileName { get; set; }
        public string Text { get; set; }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Enumerations
{
    public enum MixOption
    {
        MixFluids
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Data
{
    public class FluidAmountDataPointBase
    {
        public Guid FluidGuid { get; set; }
        public string FortranErrorText { get; set; }

        public bool HasFortranError
        {
            get { return !string.IsNullOrEmpty(FortranErrorText); }
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Parameters.Basic
{
    public interface IMultiFluidParameters
    {
        IList<FluidAmountDataPointBase> SelectedFluids { get; }
        FluidAmountDataPointBase GetDataPoint(int index);
    }

    public class MultiFluidParameters : IMultiFluidParameters
    {
        public MultiFluidParameters()
        {
            SelectedFluids = new List<FluidAmountDataPointBase>();
        }

        public IList<FluidAmountDataPointBase> SelectedFluids { get; private set; }

        public FluidAmountDataPointBase GetDataPoint(int index)
        {
            return SelectedFluids[index];
        }
    }

    // Validated per property: the fluid to add, the group's lumping and the group's fluids.
    public class AddToCommonEoSParameters : NotifyDataErrorInfo
    {
        public IFluidUi Fluid { get; private set; }
        public CommonEoSInfo CommonEosInfo { get; set; }
        public List<Guid> CommonEoSGuids { get; set; }

        public void SetFluid(IFluidUi fluid)
        {
            Fluid = fluid;
        }

        protected override void SetPropertyErrorCore(string propertyName, IErrorInfoHandler info)
        {
            var error = string.Empty;
            if (propertyName == "Fluid")
            {
                var unknown = Fluid == null ? null : Fluid.Components.Where(c => !c.Pseudo && !PureComponentContainer.Names.Contains(c.Name)).Select(c => c.Name).ToList();
                if (Fluid == null) error = "No fluid to add to the Common EoS";
                else if (Fluid.Properties.IsCharacterized) error = "Only plus/no-plus fluids can be added to a Common EoS";
                else if (unknown.Count > 0) error = "Unknown components: " + string.Join(", ", unknown);
            }
            else if (propertyName == "CommonEosInfo" && (CommonEosInfo == null || !CommonEosInfo.Components.Any(c => c.Pseudo)))
            {
                error = "The Common EoS has no pseudo components";
            }
            else if (propertyName == "CommonEoSGuids")
            {
                if (CommonEoSGuids == null || CommonEoSGuids.Count == 0) error = "The Common EoS group has no fluids";
                else if (Fluid != null && CommonEoSGuids.Contains(Fluid.Guid)) error = "The fluid is already in the Common EoS group";
            }
            if (error.Length > 0) info.AddErrorInfo(error, ErrorType.Critical);
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.Basic
{
    public class AddToCommonEoSResult
    {
        public IFluidUi ResultFluid { get; set; }
    }

    // A characterization run of this session: how the fluid's components were lumped.
    public class CharacterizationResult
    {
        public string FluidName { get; set; }
        public List<LumpedComponent> Components { get; set; }
    }

    public class LumpedComponent
    {
        public string Component { get; set; }
        public double MolePercent { get; set; }
        public double MolarWeight { get; set; }
        public string LumpedFrom { get; set; }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations
{
    public class SimulationException : Exception
    {
        public SimulationException(string message) : base(message)
        {
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Simulations.FluidManagement
{
    public interface IFluidBaseSimulation
    {
        IMultiFluidParameters CreateNewParameters(MixOption mixOption);
        void Execute(IMultiFluidParameters parameters);
    }

    // The mix check: each fluid whose pseudo components differ from those most of the fluids share gets an error text.
    public class FluidBaseSimulation : IFluidBaseSimulation
    {
        public IMultiFluidParameters CreateNewParameters(MixOption mixOption)
        {
            return new MultiFluidParameters();
        }

        public void Execute(IMultiFluidParameters parameters)
        {
            var cache = WorkAreaServiceClient.Service.CurrentFluidCache;
            var points = parameters.SelectedFluids.Select(p => new { Point = p, Fluid = cache == null ? null : cache.GetFluid(p.FluidGuid) }).ToList();
            var common = points.Where(p => p.Fluid != null).GroupBy(p => PseudoText(p.Fluid)).OrderByDescending(g => g.Count()).Select(g => g.Key).FirstOrDefault();
            foreach (var p in points)
            {
                p.Point.FortranErrorText = p.Fluid == null ? "Fluid not found in the database"
                    : PseudoText(p.Fluid) == common ? string.Empty
                    : string.Format("Fluid {0} has the pseudo components ({1}), the other fluids have ({2})", p.Fluid.Properties.FluidIdTextForOuput(), PseudoText(p.Fluid), common);
            }
        }

        static string PseudoText(IFluidUi fluid)
        {
            return string.Join(", ", fluid.Components.Where(c => c.Pseudo).Select(c => string.Format("{0} M={1:0.#}", c.Name, c.MolarWeight)));
        }
    }

    public interface IAddToCommonEoSSimulation : IDisposable
    {
        AddToCommonEoSParameters Parameters { get; }
        AddToCommonEoSResult Result { get; }
        void RequestResult(bool showProgress);
    }

    // Lumps the fluid onto the group's components: same-named components keep their amount, heavy ones go to the
    // group pseudo component of nearest molar weight.
    public class AddToCommonEoSSimulation : IAddToCommonEoSSimulation
    {
        readonly bool temporaryResult;

        public AddToCommonEoSSimulation(bool temporaryResult)
        {
            this.temporaryResult = temporaryResult;
            Parameters = new AddToCommonEoSParameters();
        }

        public AddToCommonEoSParameters Parameters { get; private set; }
        public AddToCommonEoSResult Result { get; private set; }

        public void RequestResult(bool showProgress)
        {
            var errors = Parameters.GetErrors();
            if (errors.Length > 0) throw new SimulationException("The simulation cannot run: " + errors[0].ErrorText);
            var source = Parameters.Fluid;
            var info = Parameters.CommonEosInfo;
            var result = new Fluid { Guid = Guid.NewGuid(), Temporary = temporaryResult, Properties = source.Properties.Clone() };
            result.Properties.IsCharacterized = true;
            result.Properties.EquationOfState = info.EquationOfState;
            result.Components = info.Components.Select(c => c.Clone()).ToList();
            var pseudos = result.Components.Where(c => c.Pseudo).ToList();
            var lightest = pseudos.Min(c => c.MolarWeight);
            var sources = result.Components.ToDictionary(c => c, c => new List<string>());
            foreach (var component in source.Components)
            {
                var target = result.Components.FirstOrDefault(c => c.Name == component.Name && !c.Pseudo);
                if (target == null && (component.Pseudo || component.MolarWeight >= lightest))
                    target = pseudos.OrderBy(c => Math.Abs(c.MolarWeight - component.MolarWeight)).First();
                if (target == null)
                    throw new SimulationException(string.Format("Component {0} of fluid {1} is not in the Common EoS", component.Name, source.Properties.FluidIdTextForOuput()));
                target.MolePercent += component.MolePercent;
                sources[target].Add(component.Name);
            }
            var total = result.Components.Sum(c => c.MolePercent);
            if (total <= 0) throw new SimulationException("Fluid " + source.Properties.FluidIdTextForOuput() + " has no composition");
            result.Components.ForEach(c => c.MolePercent = Math.Round(c.MolePercent * 100 / total, 4));
            result.Characterization = new CharacterizationResult
            {
                FluidName = result.Properties.FluidName,
                Components = result.Components.Select(c => new LumpedComponent { Component = c.Name, MolePercent = c.MolePercent, MolarWeight = c.MolarWeight, LumpedFrom = string.Join(", ", sources[c]) }).ToList()
            };
            Result = new AddToCommonEoSResult { ResultFluid = result };
        }

        public void Dispose()
        {
        }
    }
}

namespace Garnetra.SmartClient.Foundational.Simulations.Interface.Services
{
    public static class SimulationServiceClient
    {
        public static SimulationService Service { get; set; }
    }

    public class SimulationService
    {
        public CreateExportResult CreateExportResult()
        {
            return new CreateExportResult();
        }

        public IFluidBaseSimulation CreateFluidBaseSimulation()
        {
            return new FluidBaseSimulation();
        }

        public IAddToCommonEoSSimulation CreateAddToEosSimulation(bool temporaryResult)
        {
            return new AddToCommonEoSSimulation(temporaryResult);
        }
    }
}
