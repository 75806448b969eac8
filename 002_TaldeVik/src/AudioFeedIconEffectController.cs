/*
 * Forwards pointer enter and exit on this object to the assigned FeedZone, which shows a faint
 * icon on hover only while that feed is selectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AudioFeedIconEffectController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField]
    private FeedZone feed;

    public void OnPointerEnter(PointerEventData eventData)
    {
        feed.ControlFeedIconEffect(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        feed.ControlFeedIconEffect(false);
    }

}
