/*
 * View contract for the fluids explorer: exposes its project node count and refreshes the current
 * fluid node, the view or the project.
 */
namespace Garnetra.SmartClient.Business.Navigation
{
    public interface IFluidsExplorerView
    {
        int ProjectNodeCount { get; }

        void RefreshCurrentFluidNode(bool clearSelection);

        void UpdateView(bool showCharacterizeInfo = true);

        void UpdateProject(bool showCharacterizeInfo = true);
    }
}
