namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Garnetra.SmartClient.Foundational.Output.Interface.Model;

    /// <summary>
    /// The output tree builder.
    /// </summary>
    internal class OutputTreeBuilderByModule : IOutputTreeBuilder
    {
        private readonly OutputTreeBuilderHelper _outputTreeBuilderHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputTreeBuilderByModule"/> class.
        /// </summary>
        public OutputTreeBuilderByModule()
            : this(new OutputTreeBuilderHelper())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputTreeBuilderByModule"/> class.
        /// </summary>
        /// <param name="helper">The helper. </param>
        public OutputTreeBuilderByModule(OutputTreeBuilderHelper helper)
        {
            this._outputTreeBuilderHelper = helper;
        }

        /// <summary>
        /// The build tree.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <returns>
        /// The Tree
        /// </returns>
        public IEnumerable<IOutputNode> BuildTree(IEnumerable<IOutputItem> items)
        {
            // Reuses a List input as is and materialises any other sequence once, since it is
            // enumerated several times below.
            var outputItems = items as List<IOutputItem> ?? items.ToList();

            /********************************/
            /* Build the Output Module tree */
            /********************************/

            // Prepare the modules in the tree 
            var modules = this._outputTreeBuilderHelper.BuildModuleNodes(
                outputItems.Select(s => s.ModuleGuid).Distinct()).OrderBy(s => s.Text).ToList();

            // Sorting here, before nodes are attached, is what fixes the creation order of
            // simulations under each module.
            var simulationItems = outputItems.Where(s => s.OutputType == OutputType.SimulationOutput).OrderBy(s => s.CreatedDate).ToList();

            // ToDictionary throws ArgumentException if two simulation nodes share a Guid.
            var simulationNodeMap = this._outputTreeBuilderHelper.BuildSimulationNodes(simulationItems).ToDictionary(
                s => s.Guid, s => s);

			// add simulations to modules
			foreach (var simulationItem in simulationItems)
			{
				// Runs are added in CreatedDate order, so each module lists its simulation
				// children oldest first; the lookup uses the item Id as the node key.
				var module = modules.First(s => s.Guid == simulationItem.ModuleGuid);
				module.AddChild(simulationNodeMap[simulationItem.Id]);
			}

            // Attach output Items to the proper Node:
            // either the module if they have no simulation guid
            // or their respective simulation node
            var nonOutputItems = outputItems.Where(s => s.OutputType != OutputType.SimulationOutput);

            // Items without a simulation all fall into the single Guid.Empty group.
            var groupedItems = nonOutputItems.GroupBy(s => s.SimulationGuid);
            OutputNode parentNode;

            foreach (var simulationChildren in groupedItems)
            {
                if (simulationChildren.Key == Guid.Empty)
                {
                    // Each module gets its own items.
                    foreach (var moduleChildren in simulationChildren.GroupBy(s => s.ModuleGuid))
                    {
                        this._outputTreeBuilderHelper.FillNodeWithChildren(modules.First(s => s.Guid == moduleChildren.Key), moduleChildren);
                    }
                    continue;
                }
                else
                {
                    // An output that names a simulation with no SimulationOutput item in the input
                    // fails the whole build rather than being dropped.
                    if (!simulationNodeMap.ContainsKey(simulationChildren.Key))
                    {
                        throw new ArgumentException("A matching SimulationOutput item is required for all OutputItems with SimulationGuid != Guid.Empty");
                    }

                    parentNode = simulationNodeMap[simulationChildren.Key];
                }

                this._outputTreeBuilderHelper.FillNodeWithChildren(parentNode, simulationChildren);
            }

            // Only module nodes are returned, sorted by Text; everything else hangs beneath them.
            return modules;
        }
    }
}
