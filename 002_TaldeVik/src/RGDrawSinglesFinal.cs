/*
 * Singles version of the final-match card, with a scroll pool that reuses its instances.
 */
using SolveTor.WelnoNexTennisDataAPI;
using UnityEngine.UI;
using Zenject;
using TaldeVik.UI;
using Taldevik.Series;

public class RGDrawSinglesFinal : RGDrawFinal, IRGDrawSinlgesFinal
{
    public class Pool : ScrollElementPool<RGDrawSinglesFinal>
    {

    }
}
