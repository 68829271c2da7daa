/*
 * View contract for the output explorer tree: checks whether a node exists, selects it, redraws
 * the tree and reports removed data.
 */
using System;

namespace Garnetra.SmartClient.Business.Navigation
{
    public interface IOutputExplorer
    {             
        void SelectNode(Guid id);

        void DisplayDataRemovedInfo();

        void RedrawTree(Guid focusGuid = default(Guid));

        bool OutputNodeExist(Guid guid);
    }
}
