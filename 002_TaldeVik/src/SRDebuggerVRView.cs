/*
 * Opens SRDebugger's panel after a hidden burst of clicks on openButton and adapts it for
 * world-space use. A shared prepareMenu action reparents a panel object under this view's canvas
 * with an identity local transform and, every two frames while that object is enabled, replaces
 * each GraphicRaycaster beneath it with a PointerGraphicRaycaster. It is applied to the pin entry
 * canvas right away and to the world-space panel once the panel first becomes visible.
 */
using System;
using System.Linq;
using Facebook.Unity;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

public class SRDebuggerVRView : MonoBehaviour
{
  [SerializeField] private Canvas canvas;
  [SerializeField] private Button openButton;

  private void Start()
  {
    // Keeps the click gesture and its subscriptions alive across scene loads.
    Object.DontDestroyOnLoad(gameObject);

    Action<GameObject> prepareMenu = targetGO =>
    {
      targetGO.transform.SetParent(canvas.transform);
      targetGO.transform.localRotation = Quaternion.identity;
      targetGO.transform.localPosition = Vector3.zero;
      targetGO.transform.localScale = Vector3.one;

      Observable.IntervalFrame(2).TakeUntilDisable(targetGO).Subscribe(_ =>
      {
        GraphicRaycaster[] raycasters = targetGO.GetComponentsInChildren<GraphicRaycaster>();
        foreach (GraphicRaycaster raycaster in raycasters)
        {
          raycaster.gameObject.AddComponent<PointerGraphicRaycaster>();
          Destroy(raycaster);
        }
      });
    };


    var clickCount = Debug.isDebugBuild ? 3 : 20;
    float durationBetweenClicks = Debug.isDebugBuild ? 1 : 7;
    IObservable<Unit> observable = openButton.onClick.AsObservable();
    // A burst ends once no click arrives for durationBetweenClicks seconds and passes only with
    // enough clicks; in a debug build, three clicks each under a second apart followed by a
    // one-second pause open the panel.
    observable
        .Buffer(observable.Throttle(TimeSpan.FromSeconds(durationBetweenClicks)))
        .Where(xs => xs.Count >= clickCount)
        .Subscribe(xs =>
        {
          SRDebug.Instance.ShowDebugPanel();
          var pinEntryService = FindObjectOfType<SRDebugger.Services.Implementation.PinEntryServiceImpl>();
          if (pinEntryService != null)
          {
            Canvas canvas = pinEntryService.gameObject.GetComponentInChildren<Canvas>();
            if (canvas != null)
            {
              prepareMenu(pinEntryService.gameObject.GetComponentInChildren<Canvas>().gameObject);
            }
          }

          // First() takes the first visible=true event and then unsubscribes, so each accepted
          // burst enables world-space mode once.
          Observable.FromEvent<SRDebugger.VisibilityChangedDelegate, bool>(
                  vh => new SRDebugger.VisibilityChangedDelegate(h => vh(h)),
                  h => SRDebug.Instance.PanelVisibilityChanged += h,
                  h => SRDebug.Instance.PanelVisibilityChanged -= h)
                  .Where(visible => visible).First().Subscribe(_ =>
                  {
                    prepareMenu(SRDebug.Instance.EnableWorldSpaceMode().gameObject);
                  });
        });
  }
}
