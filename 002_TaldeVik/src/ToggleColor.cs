/*
 * Swaps the assigned toggle between two colour sets as it is switched, applying onColors when it
 * turns on and offColors when it turns off. The subscription ends when this object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ToggleColor : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Toggle toggle;

    [Header("On Colors")]
    [SerializeField]
    ColorBlock onColors = ColorBlock.defaultColorBlock;

    [Header("Off Colors")]
    [SerializeField]
    ColorBlock offColors = ColorBlock.defaultColorBlock;

    private void Start()
    {
        toggle.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(isOn =>
        {
            if (isOn)
                toggle.colors = onColors;
            else
                toggle.colors = offColors;
        });
    }
}
