/*
 * Extends ISwitchable with Activated and Deactivated events that listeners can subscribe to.
 */
using System;

namespace TaldeVik
{
    public interface IBroadcastSwitchEvents : ISwitchable
    {
        event EventHandler Activated;
        event EventHandler Deactivated;
    }
}
