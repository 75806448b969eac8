/*
 * Scene "Suite": the older table menu ("Suite_Menus/TableMenu", the networked menu on the soccer suite's
 * UI pin), as its prefab holds it: the older tabs that read the game's database through GameDataManager,
 * the info tab (InfoTab: the teams, league, venue, referee and the live score) and the menu tab (MenuTab:
 * live, replays and back to the lobby over the game's POVs). The older stats tabs read other sports'
 * databases (StatsTennisTab tennis, the Football tabs college football, the F1 and Elbetia tabs theirs),
 * and those games' POVs name no suite rig with a UI pin.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void OldTableMenuTabs(GameObject menu)
        {
            var info = Child<InfoTab>(menu, "InfoTab");
            foreach (var team in new[] { "team1Display", "team2Display" })
            {
                var display = new InfoTab.TeamDisplay();
                display.upImage = UrlImage(info.gameObject, team + "Up");
                display.downImage = UrlImage(info.gameObject, team + "Down");
                display.selectedImage = UrlImage(info.gameObject, team + "Selected");
                Set(info, team, display);
            }
            foreach (var text in new[] { "leagueNameText", "venueNameText", "homeTeamNameText", "refereeNameText", "homeScore", "awayScore" })
            {
                Set(info, text, Child<Text>(info.gameObject, text));
            }

            var tab = Child<MenuTab>(menu, "MenuTab");
            var field = typeof(MenuTab).GetField("menuButtons", BindingFlags.Instance | BindingFlags.NonPublic);
            var buttons = Array.CreateInstance(field.FieldType.GetElementType(), 3);
            var names = new[] { "Live", "Replays", "Lobby" };
            for (var i = 0; i < names.Length; i++)
            {
                var button = Activator.CreateInstance(field.FieldType.GetElementType());
                var root = GazeButton(tab.gameObject, names[i]);
                Set(button, "root", root.transform);
                Set(button, "rootButton", root);
                Set(button, "rootButtonAnimator", root.gameObject.AddComponent<Animator>());
                var gaze = GazeButton(PovChild(root.gameObject, "Gaze"), "GazeButton");
                Set(button, "gazeButton", gaze);
                Set(button, "gazeButtonAnimator", gaze.gameObject.AddComponent<Animator>());
                var grayer = GazeButton(root.gameObject, "Grayer");
                Set(button, "grayerButton", grayer);
                Set(button, "grayerAnimator", grayer.gameObject.AddComponent<Animator>());
                Set(button, "background", Child<Image>(root.gameObject, "Background"));
                buttons.SetValue(button, i);
            }
            field.SetValue(tab, buttons);
            Set(tab, "twoButtonPins", new[] { PovChild(tab.gameObject, "Pin1").transform, PovChild(tab.gameObject, "Pin2").transform });
        }
    }
}
