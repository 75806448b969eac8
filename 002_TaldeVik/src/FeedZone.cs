/*
 * Drives one audio-feed button in the track picker: its title, its icon, its outline and whether
 * it can be clicked. The selected state shows an opaque icon and outline and disables the button.
 * Reset restores a clickable, icon-less zone. Hover tinting applies only while the button is
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedZone : MonoBehaviour
{
    [SerializeField]
    private Text feedText;

    [SerializeField]
    private Image audioFeedImage;

    [SerializeField]
    private GameObject audioFeedOutlineImage;

    [SerializeField]
    private Button feedButton;

    private int feedID;

    private Color hideColor = new Color(1f, 1f, 1f, 0f);

    private Color showColor = new Color(1f, 1f, 1f, 1f);

    private Color transperentColor = new Color(1f, 1f, 1f, 0.2f);

    public Button FeedButton
    {
        get { return feedButton; }
    }

    public int FeedID
    {
        get { return feedID; }
        set { feedID = value; }
    }

    public void SetFeedTitle(string title)
    {
        if (feedText != null)
        {
            feedText.text = title;
        }
    }

    public void SetAudioFeed(bool isActive)
    {
        // false is the selected look (opaque icon, outline on, button off); true is the idle look
        // (transparent icon, outline off, clickable).
        audioFeedImage.color = isActive == false ? showColor : hideColor;
        audioFeedOutlineImage.SetActive(!isActive);
        feedButton.interactable = isActive;
    }

    public void Reset()
    {
        SetAudioFeed(true);

        if (feedButton != null)
        {
            feedButton.interactable = true;
        }
    }

    public void ControlFeedIconEffect(bool isHoverOrPressed)
    {
        // The selected feed is not interactable, so hovering it leaves its opaque icon unchanged;
        // an idle feed goes to 0.2 alpha on hover and back to hidden on exit.
        if (this.feedButton.IsInteractable())
        {
            this.audioFeedImage.color = (isHoverOrPressed == false) ? hideColor : transperentColor;
        }
    }

}
