/*
 * One-shot scene component: Awake starts the debugger only when the settings enable it, and Start
 * then destroys the component's own game object.
 */
namespace SRDebugger
{
    using SRF;
    using UnityEngine;

    [AddComponentMenu("SRDebugger Init")]
    public class SRDebuggerInit : SRMonoBehaviourEx
    {
        protected override void Awake()
        {
            base.Awake();

            if (!Settings.Instance.IsEnabled)
            {
                return;
            }

            SRDebug.Init();
        }

        protected override void Start()
        {
            base.Start();

            Destroy(CachedGameObject);
        }
    }
}
