/*
 * The contents (games, replays, TV programming) the app knows of; implemented by ContentRepository,
 * which the repository installers also bind as IDisposable.
 */
using System;

namespace TaldeVik.Data.Repositories
{
	public interface IContentRepository : IRepository<Content>, IDisposable
	{
	}
}
