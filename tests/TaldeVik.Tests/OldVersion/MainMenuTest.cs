using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TaldeVik.Backend;
using TaldeVik.Configuration;
using TaldeVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>
    /// The older version's main menu: the Host's ProjectContext and scene table with the backend
    /// stand-in serving its data files; each test begins in scene "MainMenu", as ExitToMainMenu loads it,
    /// with the old statics started afresh (OldVersionTest).
    /// </summary>
    public abstract class MainMenuTest : OldVersionTest
    {
        protected MainMenuTest() : base("MainMenu")
        {
        }

        /// <summary>The main menu document of the data folder, with its server placeholder filled.</summary>
        protected static string MainMenuDocument()
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "api", "v2", "main_menus", "taldevik-vr.json"))
                .Replace("{server}", BackendServer.DefaultPrefix.TrimEnd('/'));
        }

        /// <summary>The items the game cards were given, in card order.</summary>
        protected static DataSourceItem[] CardItems()
        {
            var field = typeof(GameCardViewBasic).GetField("_dataSourceItem", BindingFlags.NonPublic | BindingFlags.Instance);
            return UnityEngine.Object.FindObjectsOfType<GameCardViewBasic>().Select(card => (DataSourceItem)field.GetValue(card)).Where(item => item != null).ToArray();
        }
    }
}
