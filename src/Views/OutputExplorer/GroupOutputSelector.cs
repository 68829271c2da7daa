/*
 * Choices for grouping the output tree, each value carrying its Caption display text.
 */
using Garnetra.SmartClient.Infrastructure.Framework;

namespace Garnetra.SmartClient.Business.Navigation.Views.OutputExplorer
{
    public enum GroupOutputSelector
    {
        [Caption("Topic")]
        GroupByTopic,
        [Caption("Chronology")]
        GroupByChronology
    }
}
