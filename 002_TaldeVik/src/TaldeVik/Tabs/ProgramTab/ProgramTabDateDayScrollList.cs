/*
 * Watches the program tab's date list until this object is destroyed. For each non-null list, it
 * builds a date scroll-list builder and fires the refresh signal with it. The nested Factory lets
 * the container create this component.
 */
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabDateDayScrollList : MonoBehaviour
    {
        [Inject] private ProgramTabState programTabState;
        [Inject] private ProgramTabDateScrollListBuilder.Factory programTabDateScrollListBuilder;
        [Inject] private UI.RefreshScrollListSignal refreshScrollListSignal;

        void Start()
        {
            programTabState.ProgramTabDateList
                .Where(list => list != null)
                .TakeUntilDestroy(this)
                .Subscribe(list =>
                {
                    // A new builder is created for every emitted list, so each emission rebuilds
                    // the list from the new data.
                    refreshScrollListSignal.Fire(programTabDateScrollListBuilder.Create(list));

                });
        }
        public class Factory : Zenject.Factory<ProgramTabDateDayScrollList>
        { }
    }
}
