// Stand-ins for UnityEngine's animator controllers: an Animator's controller asset and an override
// controller that only relays the controller it is given.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
}
