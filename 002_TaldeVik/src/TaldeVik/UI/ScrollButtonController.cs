/*
 * Shows up and down buttons beside a ScrollRect and scrolls it while a button is hovered or
 * pressed. Construct wires everything once, using a scroll policy built for the ScrollRect to
 * decide whether the view is at its start or end. Scroll changes toggle the buttons. The clear
 * signal hides both buttons and forgets the current builder. The refresh signal, one frame later,
 * stores the new builder and sets both buttons from the current position. ApplyHover turns pointer
 * events into a held flag and emits the frame time each frame while the flag is set.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.UI
{
  public class ScrollButtonController : MonoBehaviour
  {
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] DirectionButton upButton;
    [SerializeField] DirectionButton downButton;
    [SerializeField] float scrollSpeed;

    [Serializable]
    public class DirectionButton
    {
      public Button button;
      public GameObject root;
    }

    [Inject]
    void Construct(RefreshScrollListSignal refreshScrollListSignal,
      ClearScrollListSignal clearScrollListSignal, ScrollPolicyFactory scrollPolicyFactory)
    {
      // The builder serves only as a flag that a list is shown; it is null until the first refresh
      // and after each clear.
      var builder = (IScrollListBuilder)null;
      var policy = scrollPolicyFactory.Create(scrollRect);
        
      scrollRect.onValueChanged.AsObservable()
        .TakeUntilDestroy(this)
        .Where(_=> builder != null)
        .Select(range =>!policy.IsAtEnd(range))
        .Subscribe(upButton.root.SetActive);
      
      scrollRect.onValueChanged.AsObservable()
        .TakeUntilDestroy(this)
        .Select(range => !policy.IsAtStart(range))
        .Subscribe(downButton.root.SetActive);
      
      clearScrollListSignal.AsObservable
        .TakeUntilDestroy(this)
        .Subscribe(_=>
        {
          builder = null;
          upButton.root.SetActive(false);
          downButton.root.SetActive(false);
        });

      refreshScrollListSignal.AsObservable
        .TakeUntilDestroy(this)
        .DelayFrame(1)
        .Subscribe(newBuilder=>
        {
          builder = newBuilder;
          upButton.root.SetActive(!policy.IsAtEnd(scrollRect.normalizedPosition));
          downButton.root.SetActive(!policy.IsAtStart(scrollRect.normalizedPosition));
        });

      ApplyHover(upButton.button)
        .Subscribe(deltaTime=> policy.AddScroll(scrollSpeed * deltaTime));
        
      ApplyHover(downButton.button)
        .Subscribe(deltaTime=> policy.AddScroll(-scrollSpeed * deltaTime));
        
    }

    IObservable<float> ApplyHover(Button button)
    {
      var isDown = false;
      // Enter or press sets the flag, while release, exit or disable clears it, so hovering alone
      // scrolls and the latest event wins.
      button.OnPointerEnterAsObservable()
        .Select(_=> true)
        .Merge(button.OnPointerDownAsObservable().Select(_=>true))
        .Merge(button.OnPointerUpAsObservable().Select(_=> false))
        .Merge(button.OnPointerExitAsObservable().Select(_=>false))
        .Merge(button.OnDisableAsObservable().Select(_=>false))
        .TakeUntilDestroy(this)
        .Subscribe(down=> isDown = down);

      // Emits the frame time once per frame while the flag is set; both streams end when this
      // component is destroyed.
      return Observable.EveryUpdate()
        .TakeUntilDestroy(this)
        .Where(_=>isDown)
        .Select(_ => Time.deltaTime);
    }
  }
}
