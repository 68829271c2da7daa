using Garnetra.SmartClient.Infrastructure.Framework.Constants;

namespace Garnetra.SmartClient.Business.Navigation.Constants {
    /// <summary>
    /// Names for EventTopics in Business.Navigation.
    /// </summary>
    public class EventTopicNames : Infrastructure.Framework.Constants.EventTopicNames {
    }
}
