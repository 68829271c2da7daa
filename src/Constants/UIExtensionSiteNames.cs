/*
 * Adds this module's extension site name to the framework's inherited set of UI extension site
 * names.
 */
using Garnetra.SmartClient.Infrastructure.Framework.Constants;

namespace Garnetra.SmartClient.Business.Navigation.Constants {
    public class UIExtensionSiteNames : Infrastructure.Framework.Constants.UIExtensionSiteNames {
        // SiteName
        public const string NewProjectCaseView = "NewProjectCaseView";

    }
}
