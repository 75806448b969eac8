/*
 * Keeps the games of the spotlight: contents with an id and a state the tiles know (live,
 * on-demand, on-demand-upcoming, featured), each id once (the TV programming may repeat a game the
 * backend lists too), in the order the repository gives them.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;

namespace TaldeVik.Discovery
{
    public class GamesSpotlightFilter : ISpotliteFilter
    {
        private static readonly string[] GameStates =
        {
            ContentState.Live,
            ContentState.OnDemand,
            ContentState.OnDemandUpComing,
            ContentState.Featured
        };

        public IList<Content> Filter(IEnumerable<Content> contents)
        {
            var ids = new HashSet<string>();

            return (contents ?? Enumerable.Empty<Content>())
                .Where(content => content != null && !string.IsNullOrEmpty(content.id))
                .Where(content => GameStates.Contains(content.state))
                .Where(content => ids.Add(content.id))
                .ToList();
        }
    }
}
