/*
 * A store of items the app looks up by specification (contents, game data, calibrations, ...).
 */
using System;

namespace TaldeVik.Data.Repositories
{
	public interface IRepository<T>
	{
		IObservable<T> Find(ISpecification<T> spec);
		void Add(T item);
	}
}
