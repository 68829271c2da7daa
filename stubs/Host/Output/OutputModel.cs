// Stand-in for the host program's output model (output items, containers and their descriptors).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Garnetra.SmartClient.Foundational.FluidUi.Interface.Model;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Simulations.Interface.Model.Results.ViewLevel.Export;
using Garnetra.SmartClient.Foundational.Spreads.Interface.Model;

namespace Garnetra.SmartClient.Foundational.Output.Interface.Model
{
    public enum OutputType
    {
        Simulation,
        SimulationOutput = Simulation,
        Export,
        Spread,
        Worksheet,
        Word,
        Plot
    }

    public interface IOutputItem
    {
        Guid Id { get; }
        OutputType OutputType { get; }
        Guid ModuleGuid { get; }
        Guid SimulationGuid { get; }
        DateTime CreatedDate { get; }
        string Description { get; }
    }

    internal class OutputItem : IOutputItem
    {
        public Guid Id { get; set; }
        public OutputType OutputType { get; set; }
        public Guid ModuleGuid { get; set; }
        public Guid SimulationGuid { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Description { get; set; }

        // The descriptor the item shows: PlotDescriptor, WorksheetDescriptor, ExportDescriptor,
        // SpreadDescriptor, or for a simulation the list of its child items.
        public object Descriptor { get; set; }
    }

    public class OutputShownEventArgs : EventArgs
    {
        public OutputShownEventArgs(Guid outputIdShown, bool newOrUpdatedOutput)
        {
            OutputIdShown = outputIdShown;
            NewOrUpdatedOutput = newOrUpdatedOutput;
        }

        public Guid OutputIdShown { get; private set; }
        public bool NewOrUpdatedOutput { get; private set; }
    }

    public class MergePlotsResult
    {
        public MergePlotsResult(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; private set; }
        public string Message { get; private set; }
    }

    public class ModuleDescriptor
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public Image Icon { get; set; }
        internal Type ResultType { get; set; }
    }

    // What one run (or one user action) hands to the output service. With FluidNameAsCaption set,
    // the container is a simulation on that fluid and its descriptors become the simulation's outputs.
    public class OutputContainer
    {
        public OutputContainer(Guid moduleGuid)
        {
            ModuleGuid = moduleGuid;
        }

        public Guid ModuleGuid { get; private set; }
        public PlotDescriptor[] PlotDescriptors { get; set; }
        public WorksheetDescriptor WorksheetDescriptor { get; set; }
        public ExportDescriptor[] ExportDescriptors { get; set; }
        public SpreadDescriptor SpreadDescriptor { get; set; }
        public IFluidUi FluidNameAsCaption { get; set; }
    }

    public class WorksheetDescriptor
    {
        public WorksheetDescriptor(byte[] content)
        {
            Content = content;
        }

        public byte[] Content { get; private set; }
        public string Caption { get; set; }
        public string FileName { get; set; }
    }

    public class ExportDescriptor
    {
        public ExportDescriptor(CreateExportResult exportResult, string caption, Guid? simulationGuid, DateTime? createdDate)
        {
            ExportResult = exportResult;
            Caption = caption;
            SimulationGuid = simulationGuid;
            CreatedDate = createdDate;
        }

        public CreateExportResult ExportResult { get; private set; }
        public string Caption { get; private set; }
        public Guid? SimulationGuid { get; private set; }
        public DateTime? CreatedDate { get; private set; }
    }
}

namespace Garnetra.SmartClient.Foundational.Spreads.Interface.Model
{
    // A table: an enumerable gives one row per element, any other object one row per public property.
    public class SpreadDescriptor
    {
        public SpreadDescriptor(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }

        public string Caption
        {
            get { return IsList ? RowType.Name + " table" : Data.GetType().Name; }
        }

        public List<string> Columns
        {
            get { return IsList ? RowType.GetProperties().Select(p => p.Name).ToList() : new List<string> { "Property", "Value" }; }
        }

        public List<string[]> Rows
        {
            get
            {
                if (IsList)
                {
                    var props = RowType.GetProperties();
                    return ((IEnumerable)Data).Cast<object>().Select(r => props.Select(p => Convert.ToString(p.GetValue(r, null))).ToArray()).ToList();
                }

                return Data.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                    .Select(p => new[] { p.Name, Convert.ToString(p.GetValue(Data, null)) }).ToList();
            }
        }

        private bool IsList
        {
            get { return Data is IEnumerable && !(Data is string); }
        }

        private Type RowType
        {
            get
            {
                var first = ((IEnumerable)Data).Cast<object>().FirstOrDefault();
                return first == null ? typeof(object) : first.GetType();
            }
        }
    }
}
