/*
 * Doubles version of the final-match card, with a scroll pool that reuses its instances.
 */
using SolveTor.WelnoNexTennisDataAPI;
using UnityEngine;
using Zenject;
using TaldeVik.UI;

namespace Taldevik.Series
{
    public class RGDrawDoublesFinal : RGDrawFinal, IRGDrawDoublesFinal
    {

        public class Pool : ScrollElementPool<RGDrawDoublesFinal>
        {

        }
    }
}
