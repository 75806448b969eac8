/*
 * Specification matching Content whose id equals the id captured at construction, using ordinal
 * string equality, so a null id matches only null ids.
 */
using System;

namespace TaldeVik.Data.Repositories
{
    public class ContentIdSpec : ISpecification<Content>
    {
        private readonly string id;
        public ContentIdSpec(string id)
        {
            this.id = id;
        }

        public Func<Content, bool> IsSatisfiedBy()
        {
            return x => x.id == id;
        }
    }
}
