/*
 * Specification matching BaseGameData by exact, case-sensitive id, with the id fixed when the spec
 * is built.
 */
using System;

namespace TaldeVik.Data.Repositories
{
    public class GameDataIdSpec : ISpecification<BaseGameData>
    {
        private readonly string id;
        public GameDataIdSpec(string id)
        {
            this.id = id;
        }

        public Func<BaseGameData, bool> IsSatisfiedBy()
        {
            return x => x.id == id;
        }
    }
}
