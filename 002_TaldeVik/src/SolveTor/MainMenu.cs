using System;

namespace SolveTor
{
    [Serializable]
    public class MainMenuResponse
    {
        public MainMenuGames mainMenuGames;
    }

    [Serializable]
    public class MainMenuGames
    {
        public const int CurrentVersion = 14;
        public MainMenuGame[] elements;
        public int minVersion;
    }

    [Serializable]
    public class MainMenuGame
    {
        public string id;
        public bool isLive;
        public bool isHero;
        public bool isActive;

        public string replaysURL;
        public string url;

        public string povsURL;
    }
}
