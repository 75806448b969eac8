/*
 * Stores game data in memory keyed by its id; adding an item whose id is already present replaces
 * the earlier entry.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace TaldeVik.Data.Repositories
{
	public class GameDataRepository : IGameDataRepository
	{
		private Dictionary<string, BaseGameData> gameDatas;

		public GameDataRepository()
		{
			gameDatas = new Dictionary<string, BaseGameData>();
		}

		public IObservable<BaseGameData> Find(ISpecification<BaseGameData> spec)
		{
			return gameDatas?.Values.ToObservable().FirstOrDefault(spec.IsSatisfiedBy());
		}

		public void Add(BaseGameData item)
		{
			// The indexer overwrites instead of throwing, so rebuilding a content's game data
			// updates it in place.
			gameDatas[item.id] = item;
		}

		public void Clear()
		{
			gameDatas.Clear();
		}
	}
}
