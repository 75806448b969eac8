/*
 * Scene "Taldevik": the Tabs part (its installers, objects and prefabs), as the scene file holds them.
 *
 * The table menu's TabFactory loads a tab's prefab through Resources by the name the content's game data
 * gives (tableMenuParams.tabs); this part registers the prefabs of the tabs whose classes it holds, each
 * named after its tab: "ProgramTab", "ResultsTab" and "MedalsTab" (the olympic competition the content's
 * "olympic-competition" url names), "SoccerInfoTab" and "SoccerLiveStatsTabV2" (the match and its live
 * stats, which they poll through StatsState), "ValviviaPlayerIndexTab" (the players' power index). A tab
 * whose classes bind their own state holds a GameObjectContext with its installer (ProgramTabInstaller,
 * ResultInstaller, MedalsTabInstaller), and each of its lists a GameObjectContext of its own (the Scroll
 * part's ScrollList, with the list's installer). The highlights tab's prefab ("MomentsTab", registered by
 * the table menu part) gets its list of moments here (MomentsTabView, ScrollableMomentList, a MomentView
 * per row). The scene itself holds the VideoManager (the moment playing, which MomentsTab reads) and the
 * data room: DataRoom, which lists the current content's past matches (its "data-room-url"), and the
 * match panel (DataRoomRightPanelView). The room's GameObject holds a GameObjectContext of its own with
 * DataRoomInstaller (the room's state and views), DataRoomScrollListInstaller and ScrollInstaller: the
 * list, its rows and the panel all read the one DataRoomState.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TaldeVik.Core;
using TaldeVik.DataRoom;
using TaldeVik.Moments;
using TaldeVik.Stats;
using TaldeVik.Tabs.Info;
using TaldeVik.Tabs.MedalsTab;
using TaldeVik.Tabs.ProgramTab;
using TaldeVik.Tabs.ResultsTab;
using TaldeVik.Tabs.Stats;
using TaldeVik.ValviviaPlayerIndex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void TabsObjects(List<MonoInstaller> installers)
        {
            RegisterTabPrefabs();

            new GameObject("VideoManager").AddComponent<VideoManager>();
            DataRoomObject();
        }

        /// <summary>The tab prefabs TabFactory loads by name, and the moments list of the highlights tab.</summary>
        static void RegisterTabPrefabs()
        {
            EngineLoop.Assets["ProgramTab"] = ProgramTabPrefab();
            EngineLoop.Assets["ResultsTab"] = ResultsTabPrefab();
            EngineLoop.Assets["MedalsTab"] = MedalsTabPrefab();
            EngineLoop.Assets["SoccerInfoTab"] = SoccerInfoTabPrefab();
            EngineLoop.Assets["SoccerLiveStatsTabV2"] = SoccerLiveStatsTabPrefab();
            EngineLoop.Assets["ValviviaPlayerIndexTab"] = ValviviaPlayerIndexTabPrefab();

            UnityEngine.Object moments;
            if (EngineLoop.Assets.TryGetValue("MomentsTab", out moments))
            {
                AddMomentsList((GameObject)moments);
            }
        }

        static GameObject TabPanel(GameObject parent, string name, bool active = true)
        {
            var panel = Child<RectTransform>(parent, name).gameObject;
            panel.SetActive(active);
            return panel;
        }

        static TextMeshProUGUI TabText(GameObject parent, string name)
        {
            return Child<TextMeshProUGUI>(parent, name);
        }

        /// <summary>A tab's root: a RectTransform with the tab's class, and a GameObjectContext running the given installer when it has one.</summary>
        static T TabRoot<T>(string name, string label, out GameObject prefab) where T : TabBase
        {
            prefab = EngineLoop.NewAsset(name);
            prefab.AddComponent<RectTransform>();
            var tab = prefab.AddComponent<T>();
            tab.tabButtonData = TabLabel(label);
            return tab;
        }

        static void TabContext(GameObject prefab, MonoInstaller installer)
        {
            prefab.AddComponent<GameObjectContext>().Installers = new[] { installer };
        }

        static GameObject ProgramTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<ProgramTab>("ProgramTab", "TABLE_MENU_PROGRAM", out prefab);
            TabContext(prefab, prefab.AddComponent<ProgramTabInstaller>());

            Set(tab, "emptyContainer", TabPanel(prefab, "Empty"));
            var loader = TabPanel(prefab, "Loading", false);
            Set(tab, "animatorContainer", loader);
            Set(tab, "loadingUI", loader.AddComponent<Animator>());

            var dates = TabPanel(prefab, "Dates", false);
            Set(tab, "dateListContainer", dates);
            var dateList = ScrollList(dates, "DateList", true);
            var dateInstaller = ScrollListInstaller<ProgramTabDateScrollListInstaller>(dateList);
            Set(dateInstaller, "elementItemPrefab", ProgramDateRowPrefab());
            Set(dateInstaller, "DayScrollList", dateList.gameObject.AddComponent<ProgramTabDateDayScrollList>());
            Set(dateInstaller, "elementItemPoolSize", 4);

            var events = TabPanel(prefab, "Events", false);
            Set(tab, "eventListContainer", events);
            var eventList = ScrollList(events, "EventList");
            var eventInstaller = ScrollListInstaller<ProgramTabEventScrollListInstaller>(eventList);
            Set(eventInstaller, "elementItemPrefab", ProgramEventRowPrefab());
            Set(eventInstaller, "DayScrollList", eventList.gameObject.AddComponent<ProgramTabEventScrollList>());
            Set(eventInstaller, "poolInitialSize", 8);
            return prefab;
        }

        static ProgramTabDateItem ProgramDateRowPrefab()
        {
            var row = ScrollRowPrefab("ProgramDateItem", true);
            row.AddComponent<Button>();
            var item = row.AddComponent<ProgramTabDateItem>();
            Set(item, "Date", TabText(row, "Date"));
            Set(item, "highlight", TabPanel(row, "Highlight", false));
            return item;
        }

        static ProgramTabEventItem ProgramEventRowPrefab()
        {
            var row = ScrollRowPrefab("ProgramEventItem");
            var item = row.AddComponent<ProgramTabEventItem>();
            item.eventName = TabText(row, "Name");
            item.startTime = TabText(row, "StartTime");
            Set(item, "background", row.AddComponent<Image>());
            Set(item, "oddColor", new Color(0.16f, 0.16f, 0.2f));
            Set(item, "evenColor", new Color(0.2f, 0.2f, 0.24f));
            return item;
        }

        static GameObject ResultsTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<TaldeVik.Tabs.ResultsTab.Results>("ResultsTab", "TABLE_MENU_RESULTS", out prefab);
            var installer = prefab.AddComponent<ResultInstaller>();
            TabContext(prefab, installer);
            Set(installer, "infoEvent", prefab.AddComponent<InfoEvent>());

            var empty = TabPanel(prefab, "Empty");
            var loader = TabPanel(prefab, "Loading", false);
            var loading = loader.AddComponent<Animator>();
            var header = TabPanel(prefab, "Header", false);
            var categories = TabPanel(prefab, "Categories", false);
            var eventInfo = TabPanel(prefab, "EventInfo", false);
            Set(tab, "emptyContainer", empty);
            Set(tab, "animatorContainer", loader);
            Set(tab, "loadingUI", loading);
            Set(tab, "firstContainer", header);
            Set(tab, "eventListContainer", categories);
            Set(tab, "eventInfoContainer", eventInfo);

            var categoryList = ScrollList(categories, "CategoryList");
            var categoryInstaller = ScrollListInstaller<ResultScrollListInstaller>(categoryList);
            Set(categoryInstaller, "resultScrollList", categoryList.gameObject.AddComponent<ResultScrollList>());
            Set(categoryInstaller, "resultlistelement", ResultCategoryRowPrefab());

            var eventName = TabText(eventInfo, "EventName");
            var value = TabText(eventInfo, "ValueTitle");
            var athlete = TabText(eventInfo, "AthleteTitle");
            var back = Child<Button>(eventInfo, "Back");
            tab.value = value;
            tab.athlete = athlete;
            tab.goBack = back;

            var controller = eventInfo.AddComponent<ResultInfoController>();
            Set(installer, "resultInfoController", controller);
            Set(controller, "resultContainer", categories);
            Set(controller, "resultInfoContainer", eventInfo);
            Set(controller, "firstContainer", header);
            Set(controller, "goBack", back);
            Set(controller, "value", value);
            Set(controller, "athlete", athlete);
            Set(controller, "eventInfoContainer", eventInfo);
            Set(controller, "buttonText", eventName);
            Set(controller, "animatorContainer", loader);
            Set(controller, "loadingUI", loading);
            Set(controller, "emptyContainer", empty);

            var resultList = ScrollList(eventInfo, "ResultList");
            var resultInstaller = ScrollListInstaller<ResultInfoScrollListInstaller>(resultList);
            Set(resultInstaller, "resultInfoScrollList", resultList.gameObject.AddComponent<ResultInfoScrollList>());
            Set(resultInstaller, "resultInfolistelement", ResultRowPrefab());
            return prefab;
        }

        static ResultElementItem ResultCategoryRowPrefab()
        {
            var row = ScrollRowPrefab("ResultCategoryItem");
            var item = row.AddComponent<ResultElementItem>();
            Set(item, "nameText", TabText(row, "LeftName"));
            Set(item, "nameText2", TabText(row, "RightName"));
            Set(item, "darkBackground", TabPanel(row, "DarkBackground", false));
            Set(item, "leftClick", Child<Button>(row, "Left"));
            Set(item, "rightClick", Child<Button>(row, "Right"));
            return item;
        }

        static ResultInfoElementItem ResultRowPrefab()
        {
            var row = ScrollRowPrefab("ResultInfoItem");
            row.AddComponent<Image>();
            var item = row.AddComponent<ResultInfoElementItem>();
            Set(item, "rank", TabText(row, "Rank"));
            Set(item, "countryName", TabText(row, "Country"));
            Set(item, "countryFlag", UrlImage(row, "Flag"));
            Set(item, "athelete", Child<Text>(row, "Athlete"));
            Set(item, "time", TabText(row, "Value"));
            return item;
        }

        static GameObject MedalsTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<MedalsTab>("MedalsTab", "TABLE_MENU_MEDALS", out prefab);
            var installer = prefab.AddComponent<MedalsTabInstaller>();
            TabContext(prefab, installer);
            Set(installer, "medals", tab);

            Set(tab, "noDataText", TabPanel(prefab, "NoData"));
            Set(tab, "loader", TabPanel(prefab, "Loading", false));
            var data = TabPanel(prefab, "Data", false);
            Set(tab, "dataContainer", data);

            var list = ScrollList(data, "MedalList");
            var listInstaller = ScrollListInstaller<MedalScrollListInstaller>(list);
            Set(listInstaller, "medalsScrollList", list.gameObject.AddComponent<MedalsScrollList>());
            Set(listInstaller, "medalsListPrefab", MedalRowPrefab());
            return prefab;
        }

        static MedalsTabListElement MedalRowPrefab()
        {
            var row = ScrollRowPrefab("MedalItem");
            var item = row.AddComponent<MedalsTabListElement>();
            item.rankText = TabText(row, "Rank");
            item.countryText = TabText(row, "Country");
            item.countryFlag = UrlImage(row, "Flag");
            item.goldText = TabText(row, "Gold");
            item.silverText = TabText(row, "Silver");
            item.bronzeText = TabText(row, "Bronze");
            item.totalText = TabText(row, "Total");
            Set(item, "backgroundImage", row.AddComponent<Image>());
            Set(item, "evenColor", new Color32(45, 45, 53, 255));
            Set(item, "oddColor", new Color32(36, 36, 44, 255));
            return item;
        }

        /// <summary>A live stat shown as text: a LiveStatsComponent for the stat and a GoalStatsUI showing its value.</summary>
        static LiveStatsComponent StatText(GameObject parent, string name, string stat)
        {
            var text = TabText(parent, name);
            Set(text.gameObject.AddComponent<GoalStatsUI>(), "text", text);
            var component = text.gameObject.AddComponent<LiveStatsComponent>();
            Set(component, "Stats", new TaldeVik.Stats.Stats { name = stat, group = "match" });
            return component;
        }

        static SoccerInfoTab.TeamDisplay TeamDisplay(GameObject parent, string name)
        {
            var team = TabPanel(parent, name);
            return new SoccerInfoTab.TeamDisplay
            {
                upImage = UrlImage(team, "Up"),
                downImage = UrlImage(team, "Down"),
                selectedImage = UrlImage(team, "Selected")
            };
        }

        static GameObject SoccerInfoTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<SoccerInfoTab>("SoccerInfoTab", "TABLE_MENU_INFO", out prefab);
            Set(tab, "team1Display", TeamDisplay(prefab, "HomeTeam"));
            Set(tab, "team2Display", TeamDisplay(prefab, "AwayTeam"));
            foreach (var field in new[] { "leagueNameText", "venueNameText", "homeTeamNameText", "awayTeamNameText", "refereeNameText",
                                          "homeTimeouts", "awayTimeouts", "homeFouls", "awayFouls" })
            {
                Set(tab, field, Child<Text>(prefab, field));
            }
            Set(tab, "homeTeamScore", StatText(prefab, "HomeScore", "goals"));
            Set(tab, "awayTeamScore", StatText(prefab, "AwayScore", "goals"));
            return prefab;
        }

        static SoccerLiveStatsItem StatBars(GameObject parent, string name, string stat, bool hasPercent)
        {
            var item = Child<SoccerLiveStatsItem>(parent, name);
            Set(item, "homeTeamStatText", TabText(item.gameObject, "HomeValue"));
            Set(item, "homeTeamSlider", Child<Slider>(item.gameObject, "HomeBar"));
            Set(item, "awayTeamStatText", TabText(item.gameObject, "AwayValue"));
            Set(item, "awayTeamSlider", Child<Slider>(item.gameObject, "AwayBar"));
            Set(item, "stats", new TaldeVik.Stats.Stats { name = stat, group = "match" });
            Set(item, "hasPercent", hasPercent);
            return item;
        }

        static GameObject SoccerLiveStatsTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<SoccerLiveStatsTabV2>("SoccerLiveStatsTabV2", "TABLE_MENU_STATS", out prefab);
            Set(tab, "homeTeamScore", StatText(prefab, "HomeScore", "goals"));
            Set(tab, "awayTeamScore", StatText(prefab, "AwayScore", "goals"));
            Set(tab, "team1image", UrlImage(prefab, "HomeFlag"));
            Set(tab, "team2image", UrlImage(prefab, "AwayFlag"));
            Set(tab, "team1name", TabText(prefab, "HomeName"));
            Set(tab, "team2name", TabText(prefab, "AwayName"));
            Set(tab, "statItemList", new List<SoccerLiveStatsItem> { StatBars(prefab, "Possession", "possession", true) });
            return prefab;
        }

        static GameObject ValviviaPlayerIndexTabPrefab()
        {
            GameObject prefab;
            var tab = TabRoot<ValviviaPlayerIndexTab>("ValviviaPlayerIndexTab", "TABLE_MENU_PLAYERS", out prefab);
            var view = Child<ValviviaMatchView>(prefab, "Match");
            Set(tab, "_view", view);
            Set(view, "_homeText", Child<Text>(view.gameObject, "HomeName"));
            Set(view, "_awayText", Child<Text>(view.gameObject, "AwayName"));
            Set(view, "_homeScore", Child<Text>(view.gameObject, "HomeIndex"));
            Set(view, "_awayScore", Child<Text>(view.gameObject, "AwayIndex"));

            var list = Child<ScrollablePlayerInfoList>(view.gameObject, "Players");
            Set(view, "_view", list);
            Set(list, "speedCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            Set(list, "scrollingDurationSec", 0.25f);
            Set(list, "prevButton", PlayerListButton(list.gameObject, "Previous"));
            Set(list, "nextButton", PlayerListButton(list.gameObject, "Next"));

            var rows = Child<GridLayoutGroup>(list.gameObject, "Rows");
            rows.cellSize = new Vector2(300f, 50f);
            var row = Child<ScrollablePlayerInfo>(rows.gameObject, "Player");
            row.parent = rows.gameObject;
            var info = Child<PlayerInfoView>(row.gameObject, "Info");
            Set(info, "_playerName", Child<Text>(info.gameObject, "Name"));
            Set(info, "_number", Child<Text>(info.gameObject, "Number"));
            Set(info, "_powerIndex", Child<Text>(info.gameObject, "PowerIndex"));
            Set(info, "_numberContainer", Child<Image>(info.gameObject, "NumberBadge"));
            Set(info, "_homeTeamColor", new Color(0.8f, 0.1f, 0.1f));
            Set(info, "_awayTeamColor", new Color(0.1f, 0.2f, 0.8f));
            Set(info, "_homeTeamTextColor", Color.white);
            Set(info, "_awayTeamTextColor", Color.white);
            Set(view, "_listItem", row);
            return prefab;
        }

        static ScrollButton PlayerListButton(GameObject parent, string name)
        {
            var detector = Child<HoverDetector>(parent, name);
            return new ScrollButton { rootObject = detector.gameObject, hoverDetector = detector };
        }

        /// <summary>The list of moments inside the highlights tab's view: one MomentView per row, whose play button plays its moment.</summary>
        static void AddMomentsList(GameObject momentsTab)
        {
            var viewRoot = momentsTab.transform.Find("View").gameObject;
            var view = Child<MomentsTabView>(viewRoot, "Moments");
            var scroll = Child<RectTransform>(view.gameObject, "List");
            scroll.sizeDelta = new Vector2(600f, ScrollViewLength);
            var scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
            scrollRect.horizontal = false;
            scrollRect.vertical = true;
            var content = Child<RectTransform>(scroll.gameObject, "Content");
            content.sizeDelta = new Vector2(600f, 0f);
            content.pivot = new Vector2(0.5f, 1f);
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            scrollRect.content = content;
            var list = scroll.gameObject.AddComponent<ScrollableMomentList>();
            Set(list, "childContainer", content);
            Set(list, "scrollElementPrefab", MomentRowPrefab());
            Set(view, "_listItem", list);
        }

        static LayoutElement MomentRowPrefab()
        {
            var row = EngineLoop.NewAsset("MomentItem");
            row.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 120f);
            var layout = row.AddComponent<LayoutElement>();
            layout.minHeight = 120f;
            var moment = Child<MomentView>(row, "Moment");
            Set(row.AddComponent<ScrollableMomentItem>(), "child", moment.gameObject);
            Set(moment, "title", Child<Text>(moment.gameObject, "Title"));
            Set(moment, "description", Child<Text>(moment.gameObject, "Description"));
            var gameTime = TabPanel(moment.gameObject, "GameTime");
            Set(moment, "gameTimeContainer", gameTime);
            Set(moment, "gametimeText", Child<Text>(gameTime, "Text"));
            Set(moment, "thumbnail", UrlImage(moment.gameObject, "Thumbnail"));
            Set(moment, "outline", TabPanel(moment.gameObject, "Outline", false));
            var play = Child<Button>(moment.gameObject, "Play");
            UnityEditor.Events.UnityEventTools.AddPersistentListener(play.onClick, moment.PlayActionMoment);
            Set(moment, "gazePlayButton", play);
            Set(moment, "_pushNotificationUI", TabPanel(moment.gameObject, "Notify", false));
            return layout;
        }

        /// <summary>
        /// The data room: the current content's past matches in a list, the first one's details in the
        /// panel beside it, another one's when its row is picked.
        /// </summary>
        static void DataRoomObject()
        {
            // One context holds the room's state, its list's pool and signals, and the room's installer.
            var context = ScrollList(null, "DataRoom");
            var room = context.gameObject;
            ScrollListInstaller<DataRoomScrollListInstaller>(context);
            var installer = ScrollListInstaller<DataRoomInstaller>(context);
            Set(installer, "dataRoom", room.AddComponent<TaldeVik.DataRoom.DataRoom>());
            var scrollList = room.AddComponent<DataRoomScrollList>();
            var listInstaller = room.GetComponent<DataRoomScrollListInstaller>();
            Set(listInstaller, "testScrollList", scrollList);
            Set(listInstaller, "elementItemPrefab", DataRoomRowPrefab());
            Set(installer, "dataScrollList", scrollList);

            var panel = Child<DataRoomRightPanelView>(room, "MatchPanel");
            var panelObject = panel.gameObject;
            Set(installer, "dataRoomRightPanelView", panel);
            var left = TabPanel(panelObject, "Left", false);
            var right = TabPanel(panelObject, "Right", false);
            Set(panel, "leftPanel", left);
            Set(panel, "rightPanel", right);
            Set(panel, "placeholderImage", TabPanel(panelObject, "Placeholder"));
            Set(panel, "leftLoader", TabPanel(panelObject, "LeftLoading", false));
            Set(panel, "rightLoader", TabPanel(panelObject, "RightLoading", false));
            Set(panel, "backgroundImageLeft", UrlImage(right, "BackgroundLeft"));
            Set(panel, "backgroundImageRight", UrlImage(right, "BackgroundRight"));
            Set(panel, "gameLogo", UrlImage(left, "GameLogo"));
            Set(panel, "matchInfos", TabText(left, "Tournament"));
            Set(panel, "date", TabText(left, "Date"));

            // The panel's team rows are of its private serializable class Teams, as the scene file holds them.
            var teamType = typeof(DataRoomRightPanelView).GetNestedType("Teams", BindingFlags.NonPublic);
            var teams = Array.CreateInstance(teamType, 2);
            for (var i = 0; i < 2; i++)
            {
                var teamObject = TabPanel(right, "Team" + (i + 1));
                var team = Activator.CreateInstance(teamType, true);
                Set(team, "teamName", TabText(teamObject, "Name"));
                Set(team, "score", TabText(teamObject, "Score"));
                Set(team, "location", UrlImage(teamObject, "Location"));
                Set(team, "winRate", TabText(teamObject, "WinRate"));
                Set(team, "winStreak", TabText(teamObject, "WinStreak"));
                teams.SetValue(team, i);
            }
            Set(panel, "teamList", teams);
        }

        static ElementItem DataRoomRowPrefab()
        {
            var row = ScrollRowPrefab("DataRoomItem");
            var item = row.AddComponent<ElementItem>();
            Set(item, "dateTimeText", TabText(row, "Date"));
            Set(item, "opponentA", TabText(row, "TeamA"));
            Set(item, "opponentB", TabText(row, "TeamB"));
            Set(item, "matchDetailsData", row.AddComponent<Button>());
            return item;
        }
    }
}
