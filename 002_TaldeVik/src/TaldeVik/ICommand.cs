/*
 * Single-method contract: whoever holds an ICommand calls Execute without knowing which action
 * runs behind it.
 */
namespace TaldeVik
{
    /// <summary>
    /// Interface for the Command pattern. Used to link input (such as UI buttons and keys) to actions in the application.
    /// See https://en.wikipedia.org/wiki/Command_pattern#Other_languages
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }
}
