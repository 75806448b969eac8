/*
 * Contract for results-tab scroll rows that receive ResultsTabHolder items; it adds no members.
 */
using TaldeVik.Customization;
using TaldeVik.UI;
using UnityEngine;

namespace TaldeVik.Tabs.ResultsTab
{
    public interface IResultListItem : IDataScrollElement<Results.ResultsTabHolder>
    {

    }
}
