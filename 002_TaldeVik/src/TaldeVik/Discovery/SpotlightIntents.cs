/*
 * Intents sent to the spotlight view model: a refresh, which may be forced, and the choice of one
 * piece of content.
 */
using TaldeVik.MVI;

namespace TaldeVik.Discovery
{
    public class SpotlightIntents : IIntent
    {
        public class RefreshIntent : SpotlightIntents
        {
            public bool ForceRefresh;
        }

        public class SelectContentIntent : SpotlightIntents
        {
            public readonly Data.Content SelectedContent;

            public SelectContentIntent(Data.Content content)
            {
                SelectedContent = content;
            }
        }
    }
}
