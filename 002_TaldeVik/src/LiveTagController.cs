/*
 * Configures a tag's look from live status: live and active shows the live sprite with fixed text,
 * live but not active shows the coming-soon sprite with the date appended, and not live hides the
 * tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveTagController : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text text;

    [SerializeField]
    private Sprite liveBackground;
    [SerializeField]
    private Sprite comingSoonBackground;

    private const string ComingSoonPrepend = "LIVE ON ";
    private const string LiveNow = "LIVE NOW";

    public void Init(bool isLive, bool isActive, string date)
    {
        if(isLive && isActive)
        {
            image.sprite = liveBackground;
            text.text = LiveNow;
        }
        else if(isLive && !isActive)
        {
            image.sprite = comingSoonBackground;
            text.text = ComingSoonPrepend + date;
        }

        // When isLive is false neither branch runs, so sprite and text keep earlier values while
        // the tag is hidden.
        gameObject.SetActive(isLive);
    }
}
