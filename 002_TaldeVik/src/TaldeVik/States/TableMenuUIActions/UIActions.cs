/*
 * Store actions, each carrying one new value for the table menu state; the matching reducers copy
 * the value into IsTableActive or ActiveTab.
 */
using TaldeVik.Analytics;
using TaldeVik.Environment;
using Redux;
using UnityEngine;

namespace TaldeVik.States.TableMenuUIActions
{
    public class SetIsTableActive : Action
    {
        public bool IsTableActive;

        public SetIsTableActive(bool _isTableActive)
        {
            IsTableActive = _isTableActive;
        }
    }
    
    public class SetActiveTab : Action
    {
        public string ActiveTab;

        public SetActiveTab(string _activeTab)
        {
            ActiveTab = _activeTab;
        }
    }
}
