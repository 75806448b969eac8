/*
 * One schedule day: its date and the URL of its event page.
 */
using System;

namespace TaldeVik.Tabs.ProgramTab
{
    [Serializable]
    public class ProgramTabDateData
    {
        public string date;
        public string units_url;
    }
}
