/*
 * Scene "Taldevik": the highlight center part and the tennis draw tab (their installers, objects and
 * prefabs), as the scene file and the assets hold them.
 * The highlight center: HighlightCenterInstaller, a ScriptableObject installer on the scene's context
 * (SceneTable.TaldevikScene), binds HighlightCenter.Factory with the prefabs of its parts. Its
 * HighlightCenterInitializer sits in the UI rig of a tennis venue ("Suite_Rigs/tennis_venue", which
 * UiProvider makes last when a content's POV loads, and destroys with the next load): it makes one
 * highlight center under itself for the current game, from the feeds its content names (the urls
 * "highlights-center-categories" and "highlights-center-clips"). The highlight center lists the
 * categories, then the clips of the chosen one, page by page (the list's own GameObjectContext with
 * ScrollInstaller and HighlightCenterScrollInstaller), plays the clips on the scene's AVPro MediaPlayer
 * (2D, 180 and 360 screens, the queued-next countdown), with its header (HighlightCenterHamburger),
 * the camera map of a clip's angles (HighlightCenterField) and its error notice.
 * The tennis draw: "SeriesTennisTab", the tab TabFactory loads by that name, with a GameObjectContext
 * running RGDrawTabInstaller; it shows the tournament's draws (the formats' dropdown, the round
 * buttons) and the matches of the chosen round in its scroll list (RgDrawTabScrollInstaller's cells:
 * two matches a cell, or the final).
 */
using System.Collections.Generic;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using Taldevik.Series;
using TaldeVik.Core;
using TaldeVik.HighlightCenter;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    using HighlightCenterSettings = TaldeVik.HighlightCenter.HighlightCenter.Settings;

    public static partial class SceneTable
    {
        /// <summary>Seconds the highlight center waits before it plays the next clip of the list.</summary>
        public const float HighlightCenterQueueWaitTime = 5f;

        static void HighlightCenterObjects(List<MonoInstaller> installers)
        {
            RegisterHighlightCenterAssets();
        }

        /// <summary>
        /// The tennis draw tab's prefab, which TabFactory loads by the name the game data gives; the
        /// tennis venue (what the backend's "tennis-venue" bundle holds) and its UI rig (UiProvider loads
        /// "Suite_Rigs/{sport}_{type}") with the highlight center's initializer.
        /// </summary>
        static void RegisterHighlightCenterAssets()
        {
            EngineLoop.Assets["SeriesTennisTab"] = SeriesTennisTabPrefab();
            var venue = EngineLoop.NewAsset("tennis-venue");
            venue.AddComponent<MeshRenderer>();
            EngineLoop.Assets["tennis-venue"] = venue;
            var rig = EngineLoop.NewAsset("tennis_venue");
            rig.AddComponent<POVStadiumView>().uiPins = new POVStadiumView.UIPin[0];
            Child<RectTransform>(rig, "HighlightCenter").gameObject.AddComponent<HighlightCenterInitializer>();
            EngineLoop.Assets["Suite_Rigs/tennis_venue"] = rig;
        }

        /// <summary>The HighlightCenterInstaller asset of the scene's context, with the prefabs of the highlight center's parts.</summary>
        static HighlightCenterInstaller HighlightCenterInstallerAsset()
        {
            var installer = ScriptableObject.CreateInstance<HighlightCenterInstaller>();
            installer.name = "HighlightCenterInstaller";
            Set(installer, "highlightCenterCameraIcon", HcCameraIconPrefab());
            Set(installer, "highlightCenterClipList", HcListPrefab());
            Set(installer, "highlightCenterField", HcFieldPrefab());
            Set(installer, "highlightCenterMediaPlayer", HcMediaPlayerPrefab());
            Set(installer, "highlightCenterHamburger", HcHamburgerPrefab());
            Set(installer, "highlightCenterErrorMessage", HcErrorMessagePrefab());
            Set(installer, "settings", new HighlightCenterSettings { queueWaitTime = HighlightCenterQueueWaitTime });
            return installer;
        }

        static TextMeshProUGUI HcText(GameObject parent, string name)
        {
            return Child<TextMeshProUGUI>(parent, name);
        }

        static GameObject HcHidden(GameObject parent, string name)
        {
            var hidden = Child<RectTransform>(parent, name).gameObject;
            hidden.SetActive(false);
            return hidden;
        }

        static HighlightCenterCameraIcon HcCameraIconPrefab()
        {
            var prefab = EngineLoop.NewAsset("HighlightCenterCameraIcon");
            var rect = prefab.AddComponent<RectTransform>();
            var icon = prefab.AddComponent<HighlightCenterCameraIcon>();
            Set(icon, "cameraIcon", UrlImage(prefab, "Icon"));
            Set(icon, "button", prefab.AddComponent<Button>());
            Set(icon, "rectTransform", rect);
            return icon;
        }

        /// <summary>
        /// The list of categories and clips: the prefab's root is a scroll list (ScrollList) whose
        /// context also runs HighlightCenterScrollInstaller (the rows' pools and builders).
        /// </summary>
        static HighlightCenterList HcListPrefab()
        {
            var holder = EngineLoop.NewAsset("HighlightCenterListHolder");
            var context = ScrollList(holder, "HighlightCenterList");
            context.transform.SetParent(null);
            var prefab = context.gameObject;
            var list = prefab.AddComponent<HighlightCenterList>();
            Set(list, "loader", HcHidden(prefab, "Loader"));
            var rows = ScrollListInstaller<HighlightCenterScrollInstaller>(context);
            Set(rows, "clipItemPrefab", HcClipRowPrefab());
            Set(rows, "catagoryItemPrefab", HcCategoryRowPrefab());
            Set(rows, "highlightCenterList", list);
            return list;
        }

        static HighlightCenterClipItem HcClipRowPrefab()
        {
            var prefab = ScrollRowPrefab("HighlightCenterClipItem");
            var item = prefab.AddComponent<HighlightCenterClipItem>();
            Set(item, "thumbnail", UrlImage(prefab, "Thumbnail"));
            Set(item, "title", HcText(prefab, "Title"));
            Set(item, "type", HcText(prefab, "Type"));
            Set(item, "playButton", prefab.AddComponent<Button>());
            Set(item, "selectedIcon", HcHidden(prefab, "Selected"));
            return item;
        }

        static HighlightCenterCatagoryItem HcCategoryRowPrefab()
        {
            var prefab = ScrollRowPrefab("HighlightCenterCategoryItem");
            var item = prefab.AddComponent<HighlightCenterCatagoryItem>();
            Set(item, "selectCategoryButton", prefab.AddComponent<Button>());
            Set(item, "categoryName", HcText(prefab, "Name"));
            Set(item, "selectedObjects", new List<GameObject> { HcHidden(prefab, "Selected") });
            return item;
        }

        static HighlightCenterField HcFieldPrefab()
        {
            var prefab = EngineLoop.NewAsset("HighlightCenterField");
            prefab.AddComponent<RectTransform>();
            var field = prefab.AddComponent<HighlightCenterField>();
            var map = Child<URLTexture>(prefab, "Field");
            Set(map, "textureRenderer", map.gameObject.AddComponent<MeshRenderer>());
            Set(field, "field", map);
            Set(field, "fieldRoot", Child<RectTransform>(prefab, "Cameras"));
            return field;
        }

        static HighlightCenterMediaPlayer HcMediaPlayerPrefab()
        {
            var prefab = EngineLoop.NewAsset("HighlightCenterMediaPlayer");
            var player = prefab.AddComponent<HighlightCenterMediaPlayer>();
            Set(player, "applyToMesh", prefab.AddComponent<ApplyToMesh>());
            var screen2D = Child<MeshRenderer>(prefab, "Screen2D");
            var screen180 = Child<MeshRenderer>(prefab, "Screen180");
            var screen360 = Child<MeshRenderer>(prefab, "Screen360");
            screen360.gameObject.tag = "highlightcenter_360screen";
            foreach (var screen in new[] { screen2D, screen180, screen360 }) screen.gameObject.SetActive(false);
            Set(player, "screen2D", screen2D);
            Set(player, "screen180", screen180);
            Set(player, "screen360", screen360);
            Set(player, "loadingIcon", HcHidden(prefab, "Loading"));

            var queued = HcHidden(prefab, "QueuedScreen");
            Set(player, "queuedScreen", new HighlightCenterMediaPlayer.QueuedScreen
            {
                root = queued,
                thumbnail = UrlImage(queued, "Thumbnail"),
                loadingDial = Child<Image>(queued, "Dial"),
                loadingCounter = HcText(queued, "Counter")
            });
            return player;
        }

        static HighlightCenterHamburger HcHamburgerPrefab()
        {
            var prefab = EngineLoop.NewAsset("HighlightCenterHamburger");
            prefab.AddComponent<RectTransform>();
            var hamburger = prefab.AddComponent<HighlightCenterHamburger>();
            var button = Child<Button>(prefab, "Button");
            Set(hamburger, "hamburgerButton", button);
            Set(hamburger, "hamburgerButtonImage", button.gameObject.AddComponent<Image>());
            Set(hamburger, "titleText", HcText(prefab, "Title"));
            Set(hamburger, "hamburgerSprite", new Sprite { name = "Hamburger" });
            Set(hamburger, "backSprite", new Sprite { name = "Back" });
            return hamburger;
        }

        static HighlightCenterErrorMessage HcErrorMessagePrefab()
        {
            var prefab = EngineLoop.NewAsset("HighlightCenterErrorMessage");
            prefab.AddComponent<RectTransform>();
            HcText(prefab, "Text");
            return prefab.AddComponent<HighlightCenterErrorMessage>();
        }

        static readonly string[] DrawRoundButtons = { "Round1", "Round2", "Round3", "Round4", "QuarterFinals", "SemiFinals", "Final" };

        /// <summary>
        /// The tennis draw tab: its context runs RGDrawTabInstaller (the draw's state and the formats'
        /// dropdown); the formats' dropdown calls GameCategorySelected.OnGameCategorySelected; the round
        /// buttons (RGDrawFilter shows them, RoundSelected picks the round) with the marker of the chosen
        /// one; the draw's scroll list with its cells' installer, whose viewport shows once a round's
        /// matches are in (GameCategorySelected's root).
        /// </summary>
        static GameObject SeriesTennisTabPrefab()
        {
            var prefab = EngineLoop.NewAsset("SeriesTennisTab");
            prefab.AddComponent<RectTransform>();
            var installer = prefab.AddComponent<RGDrawTabInstaller>();
            prefab.AddComponent<GameObjectContext>().Installers = new MonoInstaller[] { installer };
            var tab = prefab.AddComponent<SeriesTennisTab>();
            tab.tabButtonData = TabLabel("TABLE_MENU_DRAW");

            var formats = Child<GameCategorySelected>(prefab, "Formats");
            var dropdown = formats.gameObject.AddComponent<Dropdown>();
            UnityEventTools.AddPersistentListener(dropdown.onValueChanged, formats.OnGameCategorySelected);
            Set(formats, "dropDown", dropdown);
            Set(installer, "gameCategorySelected", formats);

            var rounds = Child<RectTransform>(prefab, "Rounds").gameObject;
            var buttons = DrawRoundButtons.Select(name => Child<Button>(rounds, name)).ToList();
            var marker = Child<RectTransform>(buttons[0].gameObject, "Selected");
            Set(formats, "selectedImage", marker);
            Set(formats, "round1", buttons[0].transform);
            Set(rounds.AddComponent<RGDrawFilter>(), "Round", buttons.ToList());
            var roundSelected = rounds.AddComponent<RoundSelected>();
            Set(roundSelected, "SelectedImage", marker);
            Set(roundSelected, "button", buttons.ToList());

            formats.loader = HcHidden(prefab, "Loader");
            var draw = ScrollList(prefab, "Draw");
            formats.root = draw.GetComponent<ScrollRect>().viewport.gameObject;
            var scrollList = draw.gameObject.AddComponent<RGDrawTabScrollList>();
            var cells = ScrollListInstaller<RgDrawTabScrollInstaller>(draw);
            Set(cells, "size", 2);
            Set(cells, "RGDrawSinglesTemplate", DrawTemplatePrefab<RGDrawSinglesTemplate>("RGDrawSinglesTemplate", false));
            Set(cells, "RGDrawDoublesTemplate", DrawTemplatePrefab<RGDrawDoublesTemplate>("RGDrawDoublesTemplate", true));
            Set(cells, "RGDrawSinglesFinal", DrawFinalPrefab<RGDrawSinglesFinal>("RGDrawSinglesFinal", false));
            Set(cells, "RGDrawDoublesFinal", DrawFinalPrefab<RGDrawDoublesFinal>("RGDrawDoublesFinal", true));
            Set(cells, "rgDrawTabScrollList", scrollList);
            return prefab;
        }

        /// <summary>A team's names (a second name and check for a doubles pair).</summary>
        static SetPlayerNames DrawTeam(GameObject parent, string name, bool doubles)
        {
            var team = Child<SetPlayerNames>(parent, name);
            Set(team, "playerName1", HcText(team.gameObject, "Player1"));
            Set(team, "winnerCheck1", HcHidden(team.gameObject, "Check1"));
            if (doubles)
            {
                Set(team, "playerName2", HcText(team.gameObject, "Player2"));
                Set(team, "winnerCheck2", HcHidden(team.gameObject, "Check2"));
            }
            return team;
        }

        static SetWinnerNames DrawWinner(GameObject parent, string name, bool doubles)
        {
            var winner = Child<SetWinnerNames>(parent, name);
            Set(winner, "playerName1", HcText(winner.gameObject, "Player1"));
            if (doubles) Set(winner, "playerName2", HcText(winner.gameObject, "Player2"));
            return winner;
        }

        /// <summary>A team's games (SetScore) or tie-breaks (SetTieBreakers) of the five sets.</summary>
        static T DrawSets<T>(GameObject parent, string name, string field) where T : Component
        {
            var sets = Child<T>(parent, name);
            for (int set = 1; set <= 5; set++) Set(sets, field + set, HcText(sets.gameObject, "Set" + set));
            return sets;
        }

        /// <summary>A cell of two matches of a round and their winners (who meet in the next round).</summary>
        static T DrawTemplatePrefab<T>(string name, bool doubles) where T : RGDrawTemplate
        {
            var prefab = ScrollRowPrefab(name);
            var cell = prefab.AddComponent<T>();
            foreach (var match in new[] { "match1", "match2" })
            {
                var root = Child<RectTransform>(prefab, match).gameObject;
                Set(cell, match + "Team1", DrawTeam(root, "Team1", doubles));
                Set(cell, match + "Team2", DrawTeam(root, "Team2", doubles));
                Set(cell, match + "Score1", DrawSets<SetScore>(root, "Score1", "score"));
                Set(cell, match + "Score2", DrawSets<SetScore>(root, "Score2", "score"));
                Set(cell, match + "TieBreaker1", DrawSets<SetTieBreakers>(root, "TieBreaker1", "tieBreaker"));
                Set(cell, match + "TieBreaker2", DrawSets<SetTieBreakers>(root, "TieBreaker2", "tieBreaker"));
            }
            Set(cell, "winner1", DrawWinner(prefab, "Winner1", doubles));
            Set(cell, "winner2", DrawWinner(prefab, "Winner2", doubles));
            return cell;
        }

        /// <summary>The final's cell: its two teams, their sets and the champion.</summary>
        static T DrawFinalPrefab<T>(string name, bool doubles) where T : RGDrawFinal
        {
            var prefab = ScrollRowPrefab(name);
            var cell = prefab.AddComponent<T>();
            Set(cell, "teamName1", DrawTeam(prefab, "Team1", doubles));
            Set(cell, "teamName2", DrawTeam(prefab, "Team2", doubles));
            Set(cell, "score1", DrawSets<SetScore>(prefab, "Score1", "score"));
            Set(cell, "score2", DrawSets<SetScore>(prefab, "Score2", "score"));
            Set(cell, "tieBreaker1", DrawSets<SetTieBreakers>(prefab, "TieBreaker1", "tieBreaker"));
            Set(cell, "tieBreaker2", DrawSets<SetTieBreakers>(prefab, "TieBreaker2", "tieBreaker"));
            Set(cell, "winner", DrawWinner(prefab, "Winner", doubles));
            return cell;
        }
    }
}
