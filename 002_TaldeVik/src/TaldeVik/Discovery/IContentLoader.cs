/*
 * Opens a content (a game, a replay, a TV channel) in the environment: HomeView, and the
 * ContentLoaderAuthenticationProxy in front of it for the tiles.
 */
using System;
using UniRx;

namespace TaldeVik.Discovery
{
    public interface IContentLoader
    {
        IObservable<Unit> LoadContent(Data.Content content);
    }
}
