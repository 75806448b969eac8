/*
 * Contract for objects with an on/off state that is read-only through IsActive and is changed only
 * through Activate, Deactivate or Switch.
 */
namespace TaldeVik
{
    /// <summary>
    /// Interface for objects used to enable or disable other objects via a toggle or switch
    /// Bundles getter and setter functions for complex and user defined active states that might also require callbacks on events.
    /// Can be used to hook animation callbacks up to code as well.
    /// Extend if toggles or switches are required.
    /// </summary>
    public interface ISwitchable
    {
        bool IsActive { get;}
        /// <summary>
        /// Toggles between the two states.
        /// </summary>
        void Switch();
        void Activate();
        void Deactivate();
    }
}
