/*
 * Something the user or the app asks a view model for (model-view-intent); each screen has its
 * own intent classes, e.g. SpotlightIntents.
 */
namespace TaldeVik.MVI
{
    public interface IIntent
    {
    }
}
