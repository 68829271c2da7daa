/*
 * Builds the output tree in creation-date order. Every simulation, and every item that belongs to
 * no simulation, gets its own module node at the top level. Items that belong to a simulation are
 * filled into that simulation's node in a second pass. Simulation nodes are shared by reference
 * between the dictionary and their module nodes, so the second pass changes the tree already held
 * in outputNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;

namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    class OutputTreeBuilderByDate : IOutputTreeBuilder
    {
        readonly OutputTreeBuilderHelper _outputTreeBuilderHelper;

        public OutputTreeBuilderByDate() : this(new OutputTreeBuilderHelper())
        {
        }

        public OutputTreeBuilderByDate(OutputTreeBuilderHelper helper)
        {
            _outputTreeBuilderHelper = helper;
        }

        public IEnumerable<IOutputNode> BuildTree(IEnumerable<IOutputItem> items)
        {
            var outputItems = items as List<IOutputItem> ?? items.ToList();

            var outputNodes = new List<IOutputNode>();

            // Organize output
            var sortedItems = outputItems.Where(s => s.OutputType == OutputType.Simulation || s.SimulationGuid == Guid.Empty).OrderBy(s => s.CreatedDate).ToList();

            // Keys are the simulation item Ids, because CreateNode sets the node Guid to item.Id;
            // duplicate Ids make ToDictionary throw.
            Dictionary<Guid, OutputNode> simulationNodesDict = _outputTreeBuilderHelper.BuildSimulationNodes(sortedItems.Where(s => s.OutputType == OutputType.Simulation)).ToDictionary(s => s.Guid, s => s);

            foreach (IOutputItem item in sortedItems)
            {
                // Each call gets a new random node Guid, so two items from one module give two
                // separate module nodes; for example, items at t1 and t2 from module M show as M,
                // M.
                var moduleNode = _outputTreeBuilderHelper.CreateModuleNode(item.ModuleGuid, false);
                
                if (item.OutputType == OutputType.Simulation)
                {
                    moduleNode.AddChild(simulationNodesDict[item.Id]);
                }
                else
                {
                    _outputTreeBuilderHelper.FillNodeWithChildren(moduleNode, new[] { item });
                }

                outputNodes.Add(moduleNode);
            }

            // Build for parameter outputs
            foreach (var simulationChildren in outputItems.Where(s=>s.OutputType != OutputType.Simulation).GroupBy(s=>s.SimulationGuid))
            {
                // Items without a simulation were already placed under their own module node in
                // the first loop.
                if (simulationChildren.Key == Guid.Empty) continue;

                if (!simulationNodesDict.ContainsKey(simulationChildren.Key))
                {
                    throw new ArgumentException("A matching SimulationOutput item is required for all OutputItems with SimulationGuid != Guid.Empty");
                }

                OutputNode simulationNode = simulationNodesDict[simulationChildren.Key];

                _outputTreeBuilderHelper.FillNodeWithChildren(simulationNode, simulationChildren);
            }

            return outputNodes;
        }
    }
}
