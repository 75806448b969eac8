/*
 * Places one area label under a holder, setting its text to the area id and applying its font
 * size. The position is given as percentages of the holder's width and height: for example,
 * positionY 50 on a 400-tall holder gives 200.
 */
using UnityEngine;

namespace TaldeVik.Tabs.Angles 
{
    public class AnglesTabText : MonoBehaviour
    {
        [SerializeField] public TMPro.TextMeshProUGUI text;

        public void Initialize(RectTransform parent, AreaProperties area)
        {
            var rt = GetComponent<RectTransform>();
            rt.SetParent(parent);
            rt.GetComponent<TMPro.TextMeshProUGUI>().text = area.id;
            rt.GetComponent<TMPro.TextMeshProUGUI>().fontSize = area.fontSize;
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;
            rt.anchoredPosition = new Vector2(area.positionX / 100f * parent.rect.width, area.positionY / 100f * parent.rect.height);

        }
    }
}
