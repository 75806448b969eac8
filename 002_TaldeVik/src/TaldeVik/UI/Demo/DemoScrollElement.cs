/*
 * Demo scroll element that shows the received string in its text field and blanks it on Clear. Its
 * nested pool type lets the scroll list recycle instances.
 */
using TaldeVik.Customization;
using TMPro;
using UnityEngine;

namespace TaldeVik.UI.Demo
{
  public interface IScrollDemoElement : IDataScrollElement<string> { }

  public class DemoScrollElement : MonoBehaviour, IScrollDemoElement
  {
    [SerializeField] TextMeshProUGUI text;

    public RectTransform RectTransform => transform as RectTransform;

    public void Receive(string data)
    {
      text.SetText(data);
    }

    public void Clear()
    {
      text.SetText(string.Empty);
    }

    public class Pool : ScrollElementPool<DemoScrollElement>
    {
    }
  }
}
