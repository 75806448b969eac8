/*
 * Holds reactive state shared by the program tab and its lists: the schedule, the selected units
 * URL, the event list and a loading flag.
 */
using UniRx;
using System.Linq;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabState
    {
        #region public properties

        public ReactiveProperty<System.Collections.Generic.List<ProgramTabDateData>> ProgramTabDateList = new ReactiveProperty<System.Collections.Generic.List<ProgramTabDateData>>();

        public ReactiveProperty<string> Url = new ReactiveProperty<string>();

        public ReactiveProperty<System.Collections.Generic.List<ProgramTabEventData>> EventList = new ReactiveProperty<System.Collections.Generic.List<ProgramTabEventData>>();
           
        public BoolReactiveProperty Loading = new BoolReactiveProperty(false);
        #endregion


        public void SetProgramTabDateList(System.Collections.Generic.List<ProgramTabDateData> _programtabDateList)
        {
            ProgramTabDateList.Value = _programtabDateList;
            // Each new non-empty schedule selects its first day; an empty list leaves Url
            // unchanged.
            if (_programtabDateList.Count > 0)
                Url.Value = _programtabDateList[0].units_url;
        }

        public void SetProgramTabEventDateList(System.Collections.Generic.List<ProgramTabEventData> _programtabEventDateList)
        {
            // Writes each item's index in place, so the stored objects are numbered 0, 1, 2 in
            // page order.
            var list = _programtabEventDateList.Select((item, i) => { item.index = i; return item; }).ToList();
            // Notifies subscribers even when the new value equals the current one.
            EventList.SetValueAndForceNotify(list);
        }

    }

}
