/*
 * A query on a repository: the test an item must pass (ContentIdSpec, GameDataIdSpec, ...).
 */
using System;

namespace TaldeVik.Data.Repositories
{
	public interface ISpecification<T>
	{
		Func<T, bool> IsSatisfiedBy();
	}
}
