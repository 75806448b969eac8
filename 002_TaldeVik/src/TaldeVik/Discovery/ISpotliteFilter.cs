/*
 * Chooses which of the contents the repository offers the spotlight shows (GamesSpotlightFilter).
 */
using System.Collections.Generic;
using TaldeVik.Data;

namespace TaldeVik.Discovery
{
    public interface ISpotliteFilter
    {
        IList<Content> Filter(IEnumerable<Content> contents);
    }
}
