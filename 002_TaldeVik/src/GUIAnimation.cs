/*
 * Staggers the UI animations under this object. Start collects every child AnimationItem and
 * disables every child Animator. On and Off each run a coroutine that walks the items in order,
 * waits each item's timeToTrigger, enables that item's Animator and fires a trigger named after
 * animationToTrigger, with "_Out" appended for Off. The waits add up, so items with delays 0.5 and
 * 1 fire at 0.5 s and 1.5 s. In debug mode On runs after debugTimer seconds and Off starts 5 s
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIAnimation : MonoBehaviour
{
    private AnimationItem[] animationItems;

    [SerializeField] private bool debug;
    [SerializeField] private float debugTimer;

    // Start is called before the first frame update
    private void Start()
    {
        animationItems = GetComponentsInChildren<AnimationItem>();

        // Animators stay disabled until the sequence reaches their item and enables them.
        foreach (var a in GetComponentsInChildren<Animator>()) a.enabled = false;

        if (debug) StartCoroutine(Debug(debugTimer));
    }

    public void On()
    {
        StartCoroutine(TriggerOnStart());
    }

    public void Off()
    {
        StartCoroutine(TriggerOffStart());
    }

    private IEnumerator Debug(float timer)
    {
        yield return new WaitForSeconds(timer);

        StartCoroutine(TriggerOnStart());

        yield return new WaitForSeconds(5);

        StartCoroutine(TriggerOffStart());
    }

    private IEnumerator TriggerOnStart()
    {
        foreach (var animItem in animationItems)
        {
            // Yielding on the nested coroutine blocks the loop for this item's delay, which is why
            // the delays are cumulative rather than measured from the call.
            yield return StartCoroutine(TriggerWait(animItem));

            animItem.GetComponentInChildren<Animator>().enabled = true;
            animItem.GetComponentInChildren<Animator>().SetTrigger(animItem.animationToTrigger.ToString());
            animItem.triggered = true;
        }
    }

    private IEnumerator TriggerOffStart()
    {
        foreach (var animItem in animationItems)
        {
            yield return StartCoroutine(TriggerWait(animItem));

            animItem.GetComponentInChildren<Animator>().enabled = true;
            animItem.GetComponentInChildren<Animator>().SetTrigger(animItem.animationToTrigger.ToString() + "_Out");
            // triggered records whether the item was last sent its in or its out trigger.
            animItem.triggered = false;
        }
    }

    private IEnumerator TriggerWait(AnimationItem item)
    {
        yield return new WaitForSeconds(item.timeToTrigger);
    }
}
