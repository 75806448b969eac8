/*
 * Base for a tab page: it holds the tab's title and is switched on and off through Activate and
 * Deactivate.
 */
using UnityEngine;
using TaldeVik.Discovery;
using TaldeVik.Environment;
using TaldeVik.Analytics;
using TaldeVik.Security;

namespace TaldeVik.Discovery
{
    public abstract class ContentPage : MonoBehaviour
    {
        public string PageTitle;

        public abstract void Activate();

        public abstract void Deactivate();
    }
}
