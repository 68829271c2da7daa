/*
 * Mutable node of the output tree that holds ids, display text, node type and expansion state.
 * AddChild and RemoveChild keep the child list and each child's Parent link in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnetra.SmartClient.Foundational.Output.Interface.Model;

namespace Garnetra.SmartClient.Business.Navigation.Model.OutputTree
{
    class OutputNode : IOutputNode
    {
        readonly List<IOutputNode> _children;

        public OutputNode()
        {
            _children = new List<IOutputNode>();
        }

        public Int32 Id { get; set; }
        public Guid Guid { get; set; }
        public Guid CacheItemGuid { get; set; }
        public OutputNodeType NodeType { get; set; }
        public String Text { get; set; }
        public Boolean IsExpanded { get; set; }

        public IOutputNode Parent { get; set; }

        public IEnumerable<IOutputNode> Children
        {
            get { return _children; }
        }

        public Boolean HasChildren
        {
            get { return Children != null && Children.Any(); }
        }

        public Boolean HasParent
        {
            get { return Parent != null; }
        }

        public void AddChildren(IEnumerable<IOutputNode> children)
        {
            foreach (IOutputNode child in children)
            {
                AddChild(child);
            }
        }

        public void AddChild(IOutputNode child)
        {
            _children.Add(child);

            // Only Parent is overwritten; the child stays in any earlier parent's list, so moving
            // a node also needs RemoveChild on the old parent or a discarded old parent.
            child.Parent = this;
        }

        public void RemoveChild(IOutputNode child)
        {
            child.Parent = null;

            // Parent is cleared even if the child was not in this node's list.
            _children.Remove(child);
        }
    }
}
