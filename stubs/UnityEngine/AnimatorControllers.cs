// Stand-ins for UnityEngine's animator controllers: an Animator's controller asset (holding, by trigger,
// the animation events of the clip it plays) and an override controller that only relays the controller it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<int, string[]> triggerEvents = new Dictionary<int, string[]>();

        /// <summary>Not Unity's (a controller asset holds its clips' events): the animation events, by
        /// function name, of the clip that the trigger plays.</summary>
        public void AddTriggerEvents(string trigger, params string[] functionNames)
        {
            triggerEvents[Animator.StringToHash(trigger)] = functionNames;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
}
