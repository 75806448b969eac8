/*
 * Switches a group of animators and GUIAnimations on when a reported distance falls inside a
 * radius, and off again after deactivation. TriggerIn sets baseDistance, and ReceiveTrigger
 * activates the group once when the distance is inside it. TriggerOut clears isActive, after which
 * Update sends "Off" to each animator whose base layer is in state "On" and calls Off on every
 * GUIAnimation.
 */
using UnityEngine;

public class SuiteEvent : MonoBehaviour
{
    public bool isActive;
    public string groupName;
    public Renderer[] renderers;
    public Light[] lights;
    public ReflectionProbe[] reflectionProbes;
    public Animator[] animators;
    public GUIAnimation[] animationTriggers;
    public float baseDistance;
    public Color colorTest;
    public float duration = 2;

    private void Update()
    {
        // This runs every frame while inactive, so the Off trigger is sent again on each frame in
        // which an animator is still in "On".
        if (!isActive)
            foreach (var a in animators)
                if (a.GetCurrentAnimatorStateInfo(0).IsName("On"))
                {
                    a.SetTrigger("Off");
                    foreach (var g in animationTriggers) g.Off();
                }
    }


    public void ReceiveTrigger(float distance)
    {
        // With an empty renderers array nothing is activated. The loop index is not used, and the
        // isActive guard keeps activation to one pass.
        if (renderers.Length > 0)
            for (var j = 0; j < renderers.Length; j++)
            {
                // InverseLerp clamps to 0..1. With baseDistance 10, a distance of 4 gives 0.4 and
                // activates the group, while 12 gives 1 and does not.
                var mag = Mathf.InverseLerp(0, baseDistance, distance);
                if (mag < 1 && !isActive)
                {
                    foreach (var a in animators) a.SetTrigger("On");
                    foreach (var t in animationTriggers) t.On();

                    isActive = true;
                }

                //Debug
                colorTest = Color.Lerp(Color.black, Color.white, mag);
            }
    }

    public void TriggerIn(float distance)
    {
        // Sets the radius that later ReceiveTrigger calls compare against.
        baseDistance = distance;
    }

    public void TriggerOut()
    {
        isActive = false;
    }
}
