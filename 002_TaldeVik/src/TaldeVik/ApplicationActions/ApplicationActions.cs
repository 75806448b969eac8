/*
 * Action types dispatched to the ApplicationState store. Each carries the payload for one reducer.
 * FetchSettings carries nothing and only triggers the settings epic.
 */
using System.Collections.Generic;
using SolveTor;
using Redux;

namespace TaldeVik.ApplicationActions
{
    public class FetchSettings : Action
    {
    }

    public class UpdateApplicationSettings : Action
    {
        public ApplicationSettings Settings;
    }

    public class UpdateLoadingState : Action
    {
        public bool Loading;
        public UpdateLoadingState(){}

        public override string ToString()
        {
            // Example: Loading true formats as "Update Loading State To True".
            return string.Format("Update Loading State To {0}", Loading);
        }
    }

    public class SetPlatform : Action
    {
        public Platform Platform;
    }

    public class SetInAGame : Action
    {
        public bool InGame;
    }

    public class SetPovList : Action
    {
        /// <summary>
        /// May be null. The reducer then stores a null list.
        /// </summary>
        public GamePOV[] Povs;
        public SetPovList(GamePOV[] povs)
        {
            Povs = povs;
        }
    }

    public class SetMinVersion : Action
    {
        public int Version;
    }

    public class SetCurrentGame : Action
    {
        public Game CurrentGame;
    }

    public class AddMainMenuGame : Action
    {
        public string      Key;
        public MainMenuGame  Game;
    }

    public class UpdateMainMenuDatabase : Action
    {
        public Dictionary<string, MainMenuGame> MainMenuDatabase;

        /// <summary>
        /// Builds the lookup keyed by id. If two games share an id, the later one overwrites the
        /// earlier, so {a1, a2} with id "a" keeps a2. A null array throws in the foreach.
        /// </summary>
        public UpdateMainMenuDatabase(MainMenuGame[] mainMenuDatabase)
        {
            MainMenuDatabase = new Dictionary<string, MainMenuGame>();
            foreach (MainMenuGame game in mainMenuDatabase)
            {
                MainMenuDatabase[game.id] = game;
            }
        }
    }
}
