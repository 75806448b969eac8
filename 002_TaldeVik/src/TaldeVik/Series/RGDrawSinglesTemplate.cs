/*
 * Singles version of the draw match template, with a scroll pool that reuses its instances.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using SolveTor.WelnoNexTennisDataAPI;
using TaldeVik.UI;

namespace Taldevik.Series
{
    public class RGDrawSinglesTemplate : RGDrawTemplate, IRGDrawSingelsTemplate
    {

        public class Pool : ScrollElementPool<RGDrawSinglesTemplate>
        {

        }
    }
}
