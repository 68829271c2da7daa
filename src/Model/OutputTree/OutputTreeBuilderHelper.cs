/*
 * Creates the OutputNode objects for output trees: module, simulation, plot summary and plot
 * nodes, and fills a parent node with the outputs that belong to it. Module names and plot lists
 * come from the module library and output services through two virtual lookups. All plot items
 * under one parent are gathered into a single "Plots" node, and summaries holding at most one plot
 * are flattened into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Services;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;
using Garnetra.SmartClient.Foundational.WorkArea.Interface.Model;
using Garnetra.SmartClient.Foundational.Plots.Interface.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;

namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    class OutputTreeBuilderHelper
    {
        public void FillNodeWithChildren(OutputNode parentNode, IEnumerable<IOutputItem> childs)
        {
            var plotItems = new List<IOutputItem>();
            // Ordering by OutputType groups the children by kind in enum order; an OutputType not
            // listed in the switch is skipped and gets no node.
            foreach (IOutputItem item in childs.OrderBy(s=>s.OutputType))
            {
                switch (item.OutputType)
                {
                    case OutputType.Simulation:
                        throw new ArgumentException("A simulation item is not supported as a child to a simulation");
                    case OutputType.Export:
                    case OutputType.Spread:
                    case OutputType.Word:
                    case OutputType.Worksheet:
                        parentNode.AddChild(CreateNode(item));
                        break;
                    case OutputType.Plot:
                        plotItems.Add(item);
                        break;
                }
            }

            // Add plots
            if (plotItems.Any())
            {
                // All plot items of this parent share one Plots node, added after the other
                // children.
                parentNode.AddChild(BuildPlotNodes(plotItems));
            }
        }

        public IEnumerable<OutputNode> BuildSimulationNodes(IEnumerable<IOutputItem> simulationItems)
        {
            return simulationItems.Select(CreateSimulationNode);
        }

        // Kun til parameteroutput
        public IEnumerable<OutputNode> BuildModuleNodes(IEnumerable<Guid> moduleGuids)
        {
            // Passing true makes the node Guid equal the module Guid, so each module appears under
            // a stable id.
            return moduleGuids.Select(s=> CreateModuleNode(s, true));
        }

        /// <summary>
        /// Virtual so a subclass can supply module and plot descriptors without calling the service
        /// clients.
        /// </summary>
        public virtual ModuleDescriptor GetModuleDescriptor(Guid moduleGuid)
        {
            return ModuleLibraryServiceClient.Service.GetModuleByGuid(moduleGuid);
        }

        public virtual PlotDescriptor GetPlotDescriptor(Guid plotGuid)
        {
            return OutputServiceClient.Service.GetOutputDescriptor<PlotDescriptor>(plotGuid);
        }

        public OutputNode CreateModuleNode(Guid moduleGuid, bool useModuleGuidAsGuid)
        {
            ModuleDescriptor module = GetModuleDescriptor(moduleGuid);

            // CacheItemGuid always holds the module Guid, while the node Guid is either that Guid
            // or a fresh one.
            return new OutputNode
                       {
                           Guid = useModuleGuidAsGuid ? moduleGuid : Guid.NewGuid(),
                           CacheItemGuid = moduleGuid,
                           IsExpanded = true,
                           NodeType = OutputNodeType.ModuleNode,
                           Text = module.Name
                       };
        }

        private OutputNode BuildPlotNodes(IEnumerable<IOutputItem> plotItems)
        {
            List<IOutputItem> plotItemsList = plotItems as List<IOutputItem> ?? plotItems.ToList();

            var multipleSummaries = plotItemsList.Count > 1;

            if (multipleSummaries == false)
            {
                // With one plot item, its summary node stands in for the Plots node: it is
                // renamed, and it is expanded only when it holds zero or one plot.
                OutputNode singlePlotSummaryNode = CreatePlotSummaryNode(plotItemsList.First());
                singlePlotSummaryNode.IsExpanded = singlePlotSummaryNode.Children.Count() <= 1;
                singlePlotSummaryNode.Text = "Plots";

                return singlePlotSummaryNode;
            }

            var plotsNode = new OutputNode
                                {
                                    Guid = Guid.NewGuid(),
                                    CacheItemGuid = Guid.Empty,
                                    IsExpanded = true,
                                    NodeType = OutputNodeType.PlotNodeWithSummarySubNodes,
                                    Text = "Plots"
                                };

            // Create node with sub-nodes for each plot summary
            foreach (IOutputItem plotItem in plotItemsList)
            {
                plotsNode.AddChild(CreatePlotSummaryNode(plotItem));
            }

            // Summaries holding at most one plot are flattened: their plot, if any, moves to the
            // end of plotsNode and the summary is removed. For example, S1 with 3 plots, S2 with 1
            // and S3 with 0 give Plots: S1, then S2's plot. ToList takes a snapshot of the
            // children, because the loop changes plotsNode's list.
            foreach (IOutputNode summaryNode in plotsNode.Children.Where(s=>s.Children.Count() <= 1).ToList())
            {
                plotsNode.AddChildren(summaryNode.Children);
                plotsNode.RemoveChild(summaryNode);
            }

            return plotsNode;
        }

        private OutputNode CreatePlotSummaryNode(IOutputItem item)
        {
            // Makes one output service call per plot item; the Plots it returns become the node's
            // children.
            PlotDescriptor plotDescriptor = GetPlotDescriptor(item.Id);

            OutputNode node = CreateNode(item);
            // Summary nodes start collapsed, unlike the other nodes that CreateNode makes.
            node.IsExpanded = false;

            // Show the items inside the plot summaries
            foreach (Plot plot in plotDescriptor.Plots)
            {
                node.AddChild(CreatePlotNode(plot, item.Id));
            }

            return node;
        }

        private OutputNode CreateSimulationNode(IOutputItem simulation)
        {
            if (simulation.OutputType != OutputType.Simulation)
            {
                throw new ArgumentException("Not a simulation item", "simulation");
            }

            return CreateNode(simulation);
        }

        private OutputNode CreatePlotNode(Plot plot, Guid cacheGuid)
        {
            // A plot node uses the plot's own Id as its Guid and the summary item's Id as
            // CacheItemGuid, so it points back to the output item that holds it.
            return new OutputNode
                       {
                           Guid = plot.Id,
                           CacheItemGuid = cacheGuid,
                           NodeType = OutputNodeType.PlotNode,
                           Text = plot.NodeTitle
                       };
        }

        private OutputNode CreateNode(IOutputItem item, OutputNode ownerNode = null)
        {
            // Guid and CacheItemGuid both take the item Id; an unsupported OutputType throws in
            // the type mapping.
            var node = new OutputNode
                           {
                               Guid = item.Id,
                               CacheItemGuid = item.Id,
                               Text = item.Description,
                               NodeType = GetOutputNodeTypeFromOutputType(item.OutputType),
                               IsExpanded = true
                           };

            if (ownerNode != null)
            {
                ownerNode.AddChild(node);
            }

            return node;
        }

        private static OutputNodeType GetOutputNodeTypeFromOutputType(OutputType outputType)
        {
            switch (outputType)
            {
                case OutputType.Simulation:
                    return OutputNodeType.SimulationNode;
                case OutputType.Export:
                    return OutputNodeType.ExportNode;
                case OutputType.Plot:
                    // A plot output item is a summary holding several Plot entries, so it maps to
                    // a summary node.
                    return OutputNodeType.PlotSummaryNode;
                case OutputType.Spread:
                    return OutputNodeType.SpreadNode;
                case OutputType.Word:
                    return OutputNodeType.WordNode;
                case OutputType.Worksheet:
                    return OutputNodeType.WorksheetNode;
                // ReSharper disable LocalizableElement
                default:
                    throw new ArgumentException(string.Format("{0} is not support", outputType));
                // ReSharper restore LocalizableElement
            }
        }
    }
}
