/*
 * Event payload that carries one DeeplinksArgs to DEEPLINK_RECEIVED listeners.
 */
using System;

namespace TaldeVik.Deeplinking
{
    public class DeeplinksEvent : EventArgs
    {
        public DeeplinksArgs DeeplinksArgs;

        public DeeplinksEvent(DeeplinksArgs deeplinksArgs)
        {
            DeeplinksArgs = deeplinksArgs;
        }
    }
}
