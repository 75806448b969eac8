/*
 * The spotlight page of the home: on each activation it asks the spotlight view model for a fresh
 * spotlight and shows the state it publishes, the first content on a hero tile and the others on
 * featured tiles (the tile pools HomeInstaller binds).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;
using TaldeVik.MVI;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Discovery
{
    public class SpotlightView : ContentPage
    {
        [SerializeField] private Transform root = default;
        [SerializeField] private Transform heroParent = default;
        [SerializeField] private Transform featuredParent = default;
        [SerializeField] private GameObject loadingIndicator = default;

        [Inject(Id = ContentTile.TileType.Hero)]
        private ContentTile.Pool heroPool;

        [Inject(Id = ContentTile.TileType.Featured)]
        private ContentTile.Pool featuredPool;

        [Inject]
        private IViewModel<SpotlightIntents, SpotlightState> viewModel;

        private readonly Subject<SpotlightIntents> intents = new Subject<SpotlightIntents>();
        private readonly List<KeyValuePair<ContentTile, ContentTile.Pool>> tiles = new List<KeyValuePair<ContentTile, ContentTile.Pool>>();
        private CompositeDisposable disposables;

        public override void Activate()
        {
            root.gameObject.SetActive(true);

            if (disposables == null)
            {
                disposables = new CompositeDisposable();
                viewModel.ProcessIntents(intents).AddTo(disposables);
                viewModel.State.Subscribe(Render).AddTo(disposables);
            }

            intents.OnNext(new SpotlightIntents.RefreshIntent { ForceRefresh = true });
        }

        public override void Deactivate()
        {
            disposables?.Dispose();
            disposables = null;
            ClearTiles();
            root.gameObject.SetActive(false);
        }

        private void Render(SpotlightState state)
        {
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(state.IsLoading);
            }

            if (state.IsLoading)
            {
                return;
            }

            ClearTiles();

            for (var i = 0; i < state.Contents.Count; i++)
            {
                var content = state.Contents[i];
                var pool = i == 0 ? heroPool : featuredPool;
                var tile = pool.Spawn();
                tiles.Add(new KeyValuePair<ContentTile, ContentTile.Pool>(tile, pool));

                tile.transform.SetParent(i == 0 ? heroParent : featuredParent, false);
                tile.ConfigureFor(content);
                tile.backgroundImage.SetImage(content.image_assets?
                    .FirstOrDefault(asset => asset.key == Content.BackgroundImage16x9)?.url);
            }
        }

        private void ClearTiles()
        {
            foreach (var tile in tiles)
            {
                tile.Value.Despawn(tile.Key);
            }

            tiles.Clear();
        }
    }
}
