/*
 * Doubles version of the draw match template, with a scroll pool that reuses its instances.
 */
using UnityEngine.UI;
using Zenject;
using TaldeVik.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class RGDrawDoublesTemplate : RGDrawTemplate, IRGDrawDoublesTemplate
    {

        public class Pool : ScrollElementPool<RGDrawDoublesTemplate>
        {

        }
    }
}
