/*
 * Contract for turning a flat set of output items into the root nodes of an output tree.
 */
using System.Collections.Generic;

using Garnetra.SmartClient.Foundational.Output.Interface.Model;

namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    internal interface IOutputTreeBuilder
    {
        IEnumerable<IOutputNode> BuildTree(IEnumerable<IOutputItem> items);
    }
}
