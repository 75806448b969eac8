/*
 * On Awake, fetches the game at the inspector-set url and dispatches it as the current game to the
 * injected Redux store.
 */
using TaldeVik;
using Redux;
using UniRx;
using UnityEngine;
using Zenject;

namespace Demo
{
    public class DemoGameGetter : MonoBehaviour
    {
        public string url;
        [Inject]
        private Store store;

        private void Awake()
        {
            Api.GetGame(url)
               .Subscribe((game) => { store.Dispatch(new TaldeVik.ApplicationActions.SetCurrentGame() { CurrentGame = game }); });
        }
    }
}
