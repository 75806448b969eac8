using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    public class MainMenuTests : MainMenuTest
    {
        static T WarningElement<T>(string name)
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            var elements = typeof(WarningDialog).GetField("dialogElements", flags).GetValue(WarningDialog.Instance);
            return (T)elements.GetType().GetField(name, flags).GetValue(elements);
        }

        [Fact]
        public void MainMenuListsTheBackendGamesAndRefreshesThemEachPollInterval()
        {
            Assert.True(Until(() => CardItems().Length == 2));
            var items = CardItems();
            Assert.Contains(items, item => item.mainMenuGameCard.homeTeamName == "Home FC" && item.isLive);
            Assert.Contains(items, item => item.mainMenuGameCard.homeTeamName == "Player One" && item.IsArchived && item.requestAuth);

            // The next poll, a minute later, shows what the backend lists then.
            Post("api/v2/main_menus/taldevik-vr", MainMenuDocument().Replace("\"Player One\"", "\"Player Three\""));
            EngineLoop.Run(61f);
            Assert.True(Until(() => CardItems().Any(item => item.mainMenuGameCard.homeTeamName == "Player Three")));
            Assert.Equal(2, MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames.Count);
        }

        [Fact]
        public void RetryingAFailedRefreshKeepsToOnePollAMinute()
        {
            Assert.True(Until(() => CardItems().Length == 2));
            var back = WarningElement<Button>("warningBackButton");
            const string menu = "/api/v2/main_menus/taldevik-vr/";
            using (var client = new System.Net.WebClient())
            {
                client.UploadString(Backend.Prefix + menu.Trim('/'), "DELETE", "");
            }
            EngineLoop.Run(61f);
            Assert.True(Until(() => back.gameObject.activeSelf));

            // Retried twice: the menu is there again, and each retry asks at once.
            Post(menu.Trim('/'), MainMenuDocument());
            var asked = Backend.Requests(menu);
            WarningDialog.Instance.InvokeCallback();
            WarningDialog.Instance.InvokeCallback();
            Until(() => Backend.Requests(menu) == asked + 2);
            Assert.Equal(asked + 2, Backend.Requests(menu));

            EngineLoop.Run(121f);
            Until(() => Backend.Requests(menu) >= asked + 4);
            EngineLoop.Run(1f);
            Assert.Equal(asked + 4, Backend.Requests(menu));
        }

        [Fact]
        public void AGameCardEntersItsGame()
        {
            Assert.True(Until(() => CardItems().Length == 2 && AuthManager.Instance.AuthInitialised()));

            ClickCard("Home FC");

            // The bundle is downloaded, the game's data and POVs are loaded and the game scene opens.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Suite"));
            var database = (SolveTor.SoccerGameDatabase)GameDataManager.instance.database;
            Assert.Equal("Home FC", database.game.teams[database.game.homeTeamID].name);
            Assert.Equal(2, database.povs.Count);
            Assert.Equal("goal-line", database.povs["goal-line"].ID);
        }

        [Fact]
        public void AGameWhoseBundleFailsToDownloadIsNotEntered()
        {
            Post("api/v2/main_menus/taldevik-vr", MainMenuDocument().Replace("/bundles/stadium-venue.unity3d", "/bundles/missing.unity3d"));
            EngineLoop.Run(61f);
            Assert.True(Until(() => MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames["soccer-classic"].asset_bundles[0].asset_bundle_files[0].file.EndsWith("missing.unity3d")
                && CardItems().Length == 2 && AuthManager.Instance.AuthInitialised()));

            ClickCard("Home FC");
            EngineLoop.Run(10f);

            Assert.False(MainMenuViewController.IsEnteringGame);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AGameThatAsksForSignInIsNotEnteredWithoutIt()
        {
            Assert.True(Until(() => CardItems().Length == 2 && AuthManager.Instance.AuthInitialised()));

            ClickCard("Player One");
            EngineLoop.Run(5f);

            Assert.False(MainMenuViewController.IsEnteringGame);
            Assert.True(GameDataManager.instance == null);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AMenuThatNeedsANewerAppShowsTheUpdateWarningWithoutRetry()
        {
            Post("api/v2/main_menus/taldevik-vr", MainMenuDocument().Replace("\"minVersion\": 1", "\"minVersion\": 4"));

            var back = WarningElement<Button>("warningBackButton");
            // The update warning offers no retry: its button is hidden.
            Assert.True(Until(() => MainMenuDataManager.instance.mainMenuDatabase.minVersion == 4 && !back.gameObject.activeSelf));

            // A backend that cannot be reached at the next poll shows the connection error with its retry.
            Backend.Stop();
            EngineLoop.Run(61f);
            Assert.True(Until(() => back.gameObject.activeSelf));
        }
    }
}
