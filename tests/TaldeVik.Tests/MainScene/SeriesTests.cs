using System.Linq;
using Taldevik.Series;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>
    /// The tennis draw tab ("SeriesTennisTab") of a content whose game data names it (the backend's
    /// "tennis-1"): the tournament's formats, the rounds of the chosen draw and its matches, two a cell
    /// (the final alone), each cell showing the teams, their sets and the winners from the match feeds.
    /// </summary>
    public class SeriesTests : MainSceneTest
    {
        static SeriesTennisTab Tab
        {
            get { return Object.FindObjectOfType<SeriesTennisTab>(); }
        }

        static T[] Cells<T>() where T : Component
        {
            return Tab == null ? new T[0] : Tab.transform.Find("Draw").GetComponent<ScrollRect>().content.GetComponentsInChildren<T>(true);
        }

        static string Shown(Component part)
        {
            return string.Join(" / ", part.GetComponentsInChildren<TextMeshProUGUI>(true).Select(t => t.text).Where(t => t != ""));
        }

        /// <summary>The teams of a cell's matches, in order, each as its players' names.</summary>
        static string[] Teams(Component cell)
        {
            return cell.GetComponentsInChildren<SetPlayerNames>(true).Select(Shown).ToArray();
        }

        static string[] Winners(Component cell)
        {
            return cell.GetComponentsInChildren<SetWinnerNames>(true).Select(Shown).ToArray();
        }

        static string[] Games(Component cell)
        {
            return cell.GetComponentsInChildren<SetScore>(true).Select(Shown).ToArray();
        }

        static string[] TieBreaks(Component cell)
        {
            return cell.GetComponentsInChildren<SetTieBreakers>(true).Select(Shown).ToArray();
        }

        static Button Round(string name)
        {
            return Tab.transform.Find("Rounds/" + name).GetComponent<Button>();
        }

        static Dropdown Formats
        {
            get { return Tab.GetComponentInChildren<Dropdown>(true); }
        }

        [Fact]
        public void TheDrawTabShowsTheFormatsAndTheFirstRoundsMatchesTwoACell()
        {
            Open("tennis-1");
            Assert.True(Until(() => Object.FindObjectsOfType<TableMenuTabButton>().Any(b => b.text.text == "Draw")));
            Assert.True(Until(() => Formats.options.Count == 2));
            Assert.Equal(new[] { "Men's Singles", "Men's Doubles" }, Formats.options.Select(o => o.text));

            Assert.True(Until(() => Cells<RGDrawSinglesTemplate>().Length == 2 && Winners(Cells<RGDrawSinglesTemplate>()[1])[1] != ""));
            var cells = Cells<RGDrawSinglesTemplate>();
            Assert.Equal(new[] { "A.Berg [1]", "C.Dunn", "E.Falk", "G.Hale [4]" }, Teams(cells[0]));
            Assert.Equal(new[] { "A.Berg [1]", "E.Falk" }, Winners(cells[0]));
            Assert.Equal(new[] { "6 / 6", "3 / 4", "7 / 6", "6 / 2" }, Games(cells[0]));
            Assert.Equal(new[] { "", "", "", "5" }, TieBreaks(cells[0]));
            Assert.Equal(new[] { "I.Jansen [3]", "K.Lund", "M.Nord", "O.Pike [2]" }, Teams(cells[1]));
            Assert.Equal(new[] { "I.Jansen [3]", "O.Pike [2]" }, Winners(cells[1]));

            Assert.Equal(new[] { false, false, false, false, true, true, true },
                new[] { "Round1", "Round2", "Round3", "Round4", "QuarterFinals", "SemiFinals", "Final" }.Select(n => Round(n).gameObject.activeSelf));
        }

        [Fact]
        public void TheFinalRoundShowsItsOneMatchInTheFinalsCellWithTheChampion()
        {
            Open("tennis-1");
            Assert.True(Until(() => Cells<RGDrawSinglesTemplate>().Length == 2));

            Round("Final").onClick.Invoke();

            Assert.True(Until(() => Cells<RGDrawSinglesFinal>().Length == 1 && Winners(Cells<RGDrawSinglesFinal>()[0])[0] != ""));
            var final = Cells<RGDrawSinglesFinal>()[0];
            Assert.Empty(Cells<RGDrawSinglesTemplate>());
            Assert.Equal(new[] { "A.Berg [1]", "O.Pike [2]" }, Teams(final));
            Assert.Equal(new[] { "A.Berg [1]" }, Winners(final));
            Assert.Equal(new[] { "6 / 3 / 7", "4 / 6 / 6" }, Games(final));
            Assert.Equal(new[] { "7", "5" }, TieBreaks(final));
            Assert.Equal(Round("Final").transform, Tab.transform.Find("Rounds/Final/Selected").parent);

            Round("SemiFinals").onClick.Invoke();
            var semiFinals = new[] { "A.Berg [1]", "E.Falk", "I.Jansen [3]", "O.Pike [2]" };
            Assert.True(Until(() => Cells<RGDrawSinglesTemplate>().Length == 1 && Teams(Cells<RGDrawSinglesTemplate>()[0]).SequenceEqual(semiFinals)));
            Assert.Empty(Cells<RGDrawSinglesFinal>());
            Assert.Equal(new[] { "A.Berg [1]", "O.Pike [2]" }, Winners(Cells<RGDrawSinglesTemplate>()[0]));
        }

        [Fact]
        public void ADoublesFormatShowsPairsAndOnlyItsPublishedRoundsCanBePicked()
        {
            Open("tennis-1");
            Assert.True(Until(() => Cells<RGDrawSinglesTemplate>().Length == 2));

            Formats.value = 1;

            Assert.True(Until(() => Cells<RGDrawDoublesTemplate>().Length == 1 && Teams(Cells<RGDrawDoublesTemplate>()[0])[3] != ""));
            var cell = Cells<RGDrawDoublesTemplate>()[0];
            Assert.Empty(Cells<RGDrawSinglesTemplate>());
            Assert.Equal(new[] { "A.Berg [1] / E.Falk [1]", "C.Dunn / G.Hale", "I.Jansen [2] / K.Lund [2]", "M.Nord / O.Pike" }, Teams(cell));
            Assert.Equal(new[] { "A.Berg [1] / E.Falk [1]", "" }, Winners(cell));
            Assert.Equal(new[] { true, false, false },
                new[] { "QuarterFinals", "SemiFinals", "Final" }.Select(n => Round(n).interactable));
        }
    }
}
