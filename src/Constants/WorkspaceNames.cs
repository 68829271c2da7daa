using Garnetra.SmartClient.Infrastructure.Framework.Constants;

namespace Garnetra.SmartClient.Business.Navigation.Constants {
    /// <summary>
    /// Names for WorkSpaces in Business.Navigation
    /// </summary>
    public class WorkspaceNames : Infrastructure.Framework.Constants.WorkspaceNames {

    }
}
