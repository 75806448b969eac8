/*
 * Binds one draw tab state per container and the scene's category selector, so components injected
 * from this container share the same state object and selector instance.
 */
using Zenject;
using UnityEngine;
using TaldeVik.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class RGDrawTabInstaller : MonoInstaller
    {
        [SerializeField]
        GameCategorySelected gameCategorySelected;

        public override void InstallBindings()
        {
            Container.Bind<RGDRawTabState>().AsSingle();

            Container.BindInstance(gameCategorySelected);
        }
    }
}
