/*
 * Localization keys shared by several screens (LocManager.LocalizeString looks them up).
 */
namespace TaldeVik
{
    public static class ObjectAliases
    {
        public const string GAME_ENGINE_ERROR_TITLE = "GAME_ENGINE_ERROR_TITLE";
        public const string VIDEO_UNPUBLISHED_ON_BACKEND_ERROR = "VIDEO_UNPUBLISHED_ON_BACKEND_ERROR";
    }
}
