/*
 * Rebuilds the draw tab's scroll list whenever the selected format name or round changes.
 * CurrentFormatName and CurrentRound of the shared RGDRawTabState are combined, so a change to
 * either emits the latest name, and null names are dropped. Each emission fires the clear signal
 * first. It then matches the name against the five format strings to choose singles or doubles,
 * and compares the round with roundCount to choose the final or template layout. The chosen
 * builder factory receives the shared matchUrls list, and the builder is handed to the refresh
 * signal. The four builder classes only bind their own element pool to DataScrollListBuilder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using TaldeVik;
using TaldeVik.Utils;
using TaldeVik.UI;
using System;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class RGDrawTabScrollList : MonoBehaviour
    {
        [Inject] TaldeVik.UI.RefreshScrollListSignal refreshScrollListSignal;
        [Inject] RGDrawSinglesTemplateScrollListBuilder.Factory rgDrawSinglesTemplateScrollListBuilder;
        [Inject] RGDrawSinglesFinalScrollListBuilder.Factory rgDrawSinglesFinalScrollListBuilder;
        [Inject] RGDrawDoublesTemplateScrollListBuilder.Factory rgDrawDoublesTemplateScrollListBuilder;
        [Inject] RGDrawDoublesFinalScrollListBuilder.Factory rgDrawDoublesFinalScrollListBuilder;
        [Inject] RGDRawTabState rgDRawTabState;
        [Inject] ClearScrollListSignal clearScrollListSignal;

        /// <summary>
        /// Compared by exact, case-sensitive equality with CurrentFormatName. Indices 0–1 select
        /// the singles builders and indices 2–4 select the doubles builders.
        /// </summary>
        string[] MatchFormats = new string[] { "Men's Singles", "Women's Singles", "Men's Doubles", "Women's Doubles", "Mixed Doubles"};

        private void Start()
        {
            // CombineLatest emits only once both properties have a value, then again on every
            // change of either. Changing only the round therefore rebuilds the list for the same
            // format.
            rgDRawTabState.CurrentFormatName.CombineLatest(rgDRawTabState.CurrentRound, (name, currentRound) => name)
                .Where(name => name != null)
                .Subscribe(name =>
            {
                // Fired before any name check, so a name that matches none of the five formats
                // leaves the list empty and fires no refresh.
                clearScrollListSignal.Fire();

                if (name == MatchFormats[0] || name == MatchFormats[1])
                {
                    // Only the last round uses the final layout. With roundCount 7, a CurrentRound
                    // of 7 picks the final builder, and rounds 1 to 6 pick the template builder.
                    if (rgDRawTabState.roundCount != rgDRawTabState.CurrentRound.Value)
                    {
                        refreshScrollListSignal.Fire(rgDrawSinglesTemplateScrollListBuilder.Create(rgDRawTabState.matchUrls));
                    }
                    else
                    {
                        refreshScrollListSignal.Fire(rgDrawSinglesFinalScrollListBuilder.Create(rgDRawTabState.matchUrls));
                    }
                }

                else if (name == MatchFormats[2] || name == MatchFormats[3] || name == MatchFormats[4])
                {
                    if (rgDRawTabState.roundCount != rgDRawTabState.CurrentRound.Value)
                    {
                        refreshScrollListSignal.Fire(rgDrawDoublesTemplateScrollListBuilder.Create(rgDRawTabState.matchUrls));
                    }
                    else
                    {
                        refreshScrollListSignal.Fire(rgDrawDoublesFinalScrollListBuilder.Create(rgDRawTabState.matchUrls));
                    }
                }
            });
        }

        public class Factory : Zenject.Factory<RGDrawTabScrollList>
        {
        }
    }

    /// <summary>
    /// Each builder only pairs its own element pool with the viewData list given to Create; the
    /// rows themselves come from DataScrollListBuilder.
    /// </summary>
    public class RGDrawSinglesTemplateScrollListBuilder : DataScrollListBuilder<RGDrawMatchUrl>
    {

        public RGDrawSinglesTemplateScrollListBuilder(RGDrawSinglesTemplate.Pool pool, IList<RGDrawMatchUrl> viewData) : base(pool, viewData)
        {
        }

        public class Factory : Factory<IList<RGDrawMatchUrl>, RGDrawSinglesTemplateScrollListBuilder>
        {
        }
    }
    public class RGDrawSinglesFinalScrollListBuilder : DataScrollListBuilder<RGDrawMatchUrl>
    {

        public RGDrawSinglesFinalScrollListBuilder(RGDrawSinglesFinal.Pool pool, IList<RGDrawMatchUrl> viewData) : base(pool, viewData)
        {
        }

        public class Factory : Factory<IList<RGDrawMatchUrl>, RGDrawSinglesFinalScrollListBuilder>
        {
        }
    }

    public class RGDrawDoublesTemplateScrollListBuilder : DataScrollListBuilder<RGDrawMatchUrl>
    {

        public RGDrawDoublesTemplateScrollListBuilder(RGDrawDoublesTemplate.Pool pool, IList<RGDrawMatchUrl> viewData) : base(pool, viewData)
        {
        }

        public class Factory : Factory<IList<RGDrawMatchUrl>, RGDrawDoublesTemplateScrollListBuilder>
        {
        }
    }
    public class RGDrawDoublesFinalScrollListBuilder : DataScrollListBuilder<RGDrawMatchUrl>
    {

        public RGDrawDoublesFinalScrollListBuilder(RGDrawDoublesFinal.Pool pool, IList<RGDrawMatchUrl> viewData) : base(pool, viewData)
        {
        }

        public class Factory : Factory<IList<RGDrawMatchUrl>, RGDrawDoublesFinalScrollListBuilder>
        {
        }
    }

    /// <summary>
    /// Shared between the round buttons and the scroll list. Only CurrentFormatName and
    /// CurrentRound trigger a rebuild; roundCount and matchUrls are plain fields that are read at
    /// the moment of that rebuild.
    /// </summary>
    public class RGDRawTabState
    {
        public ReactiveProperty<string> CurrentFormatUrl = new ReactiveProperty<string>();

        public ReactiveProperty<string> CurrentFormatName = new ReactiveProperty<string>();

        public ReactiveProperty<int> CurrentRound = new ReactiveProperty<int>();

        /// <summary>
        /// Number of rounds in the current draw. It decides final versus template layout, and
        /// RoundSelected counts its last three buttons back from it.
        /// </summary>
        public int roundCount;

        /// <summary>
        /// Passed as-is to each builder's Create, so it has to hold the right urls before the
        /// format or round change that triggers the rebuild.
        /// </summary>
        public List<RGDrawMatchUrl> matchUrls = new List<RGDrawMatchUrl>();

        public void SetCurrentFormatUrl(string value)
        {
            CurrentFormatUrl.Value = value;
        }

        public void SetCurrentFormatName(string value)
        {
            CurrentFormatName.Value = value;
        }

        /// <summary>
        /// ReactiveProperty skips a value equal to the current one, so selecting the round that is
        /// already current does not rebuild the list.
        /// </summary>
        public void SetCurrentRound(int value)
        {
            CurrentRound.Value = value;
        }
    }
}
