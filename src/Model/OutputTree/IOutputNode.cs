/*
 * Contract for one node of the output tree. Each node has its own Guid, the Guid of its cache
 * item, a node type, a display text and an expansion state. It links to a parent and to children,
 * and children are added or removed through its own methods.
 */
using System;
using System.Collections.Generic;

using Garnetra.SmartClient.Foundational.Output.Interface.Model;

namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    public interface IOutputNode                                                                             
    {
        Guid Guid { get; set; }

        Guid CacheItemGuid { get; set; }

        OutputNodeType NodeType { get; set; }

        string Text { get; set; }

        bool IsExpanded { get; set; }

        IOutputNode Parent { get; set; }

        IEnumerable<IOutputNode> Children { get; }

        bool HasChildren { get; }

        bool HasParent { get; }

        void AddChild(IOutputNode child);

        void RemoveChild(IOutputNode child);
    }
}
