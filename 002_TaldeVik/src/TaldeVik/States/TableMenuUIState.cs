using System.Collections.Generic;
using TaldeVik.States.TableMenuUIActions;
using Redux;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.States
{
    /// <summary>
    /// Stateful storage for data read by several systems that needs to be remembered through the running of the app.
    /// </summary>
    public class TableMenuUIState : Redux.State<TableMenuUIState>
    {
        public BoolReactiveProperty IsTableActive = new BoolReactiveProperty(false);
        public StringReactiveProperty ActiveTab = new StringReactiveProperty(null);
        
        public override void Dispose()
        {
            IsTableActive.Dispose();
            ActiveTab.Dispose();
            base.Dispose();
        }

        protected override List<IReducer<TableMenuUIState>> GetReducers()
        {
            return new List<IReducer<TableMenuUIState>>()
            {
                ReducerUtils<TableMenuUIState>.GenerateReducer<SetIsTableActive>(TableMenuUIReducers.SetIsTableActiveReducer),
                ReducerUtils<TableMenuUIState>.GenerateReducer<SetActiveTab>(TableMenuUIReducers.SetActiveTabReducer),
            };
        }
    }
}
