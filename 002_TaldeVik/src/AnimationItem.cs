/*
 * Fades every child Text and Image in or out by changing only their alpha. Start makes them all
 * transparent. While triggered is set, alpha rises by speed per second until it reaches 1. Once
 * triggered is cleared, alpha falls at a fixed 6 per second until it reaches 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationItem : MonoBehaviour
{
    public enum AnimationNames
    {
        HangShort,
        HangLong,
        Swing
    };

    public AnimationNames animationToTrigger;
    public float          timeToTrigger;
    public float          speed        = 1f;
    [HideInInspector] public bool triggered;
    /// <summary>
    /// The shared alpha for all children. It is driven only by Update.
    /// </summary>
    private                  float alphaLerp;

    // Use this for initialization
    private void Start()
    {
        foreach (Text t in gameObject.GetComponentsInChildren<Text>())
        {
            t.color = new Color(t.color.r, t.color.g, t.color.b, 0);
        }

        foreach (Image i in gameObject.GetComponentsInChildren<Image>())
        {
            i.color = new Color(i.color.r, i.color.g, i.color.b, 0);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (triggered)
        {
            if (alphaLerp < 1f)
            {
                // The last step can pass 1, for example 0.95 + 0.1 = 1.05, after which the fade-in
                // stops.
                alphaLerp += Time.deltaTime * speed;
                // Children are looked up every frame, so ones added mid-fade are included.
                foreach (Text t in gameObject.GetComponentsInChildren<Text>())
                {
                    t.color = new Color(t.color.r, t.color.g, t.color.b, alphaLerp);
                }

                foreach (Image i in gameObject.GetComponentsInChildren<Image>())
                {
                    i.color = new Color(i.color.r, i.color.g, i.color.b, alphaLerp);
                }
            }
        }
        else if (alphaLerp > 0f)
        {
            // The fade-out rate ignores speed, so going from 1 to 0 takes about 1/6 s.
            alphaLerp -= Time.deltaTime * 6f;
            foreach (Text t in gameObject.GetComponentsInChildren<Text>())
            {
                t.color = new Color(t.color.r, t.color.g, t.color.b, alphaLerp);
            }

            foreach (Image i in gameObject.GetComponentsInChildren<Image>())
            {
                i.color = new Color(i.color.r, i.color.g, i.color.b, alphaLerp);
            }
        }
    }
}
