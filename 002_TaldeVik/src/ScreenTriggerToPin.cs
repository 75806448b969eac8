/*
 * Sizes a canvas to the on-screen bounds of whatever skinned mesh it gets pinned under, with one
 * size cached per projection string. Each parent signal reparents this object, resets its local
 * transform and schedules SetScreenTriggerSize after a configured delay. "360" is seeded with the
 * canvas's starting size. Other projections are measured once, by baking the parent's
 * SkinnedMeshRenderer, and then reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using SRF;
using Zenject;
using TaldeVik;

public class ScreenTriggerToPin : MonoBehaviour
{
  [SerializeField] RectTransform canvasTransform;
  [SerializeField] float screenTriggerResizeDelay;
  [Inject] ScreenTriggerSetParentSignal screenTriggerParentSignal;
  [Inject] TaldeVik.Screen.ScreenProvider screenProvider;

  Mesh mesh;
  Vector2 originalCanvasSize;
  Dictionary<string, Vector2> screenBoundCache;

  void Awake()
  {
    mesh = new Mesh();
    screenBoundCache = new Dictionary<string, Vector2>
    {
      { "360", canvasTransform.sizeDelta }
      //The rest values are filled by script
    };

    screenTriggerParentSignal.AsObservable
      .TakeUntilDestroy(this)
      .Subscribe(parent =>
      {
        // Drops a resize still pending from an earlier signal, so only the latest parent's resize
        // runs.
        CancelInvoke();
        transform.SetParent(parent);
        transform.ResetLocal();
        Invoke(nameof(SetScreenTriggerSize), screenTriggerResizeDelay);
      });
  }
  
  void SetScreenTriggerSize()
  {
    if (!screenBoundCache.ContainsKey(screenProvider.CurrentProjection.Value))
    {

#pragma warning disable 18008
      mesh.Clear();
#pragma warning restore 18008
      var meshSkinRender = GetComponentInParent<SkinnedMeshRenderer>();
      // With no SkinnedMeshRenderer above, nothing is cached and the canvas keeps its size, so the
      // next call retries. Size is full extent over canvas x-scale times parent x-scale: extents.x
      // 1, scales 0.01 and 1 give width 200.
      if (meshSkinRender != null)
      {
        meshSkinRender.BakeMesh(mesh);
        mesh.RecalculateBounds();
        screenBoundCache.Add(screenProvider.CurrentProjection.Value, new Vector2(mesh.bounds.extents.x * 2 / (canvasTransform.localScale.x * transform.parent.localScale.x), mesh.bounds.extents.y * 2 / (canvasTransform.localScale.x * transform.parent.localScale.x)));
      }
    }

    if (screenBoundCache.TryGetValue(screenProvider.CurrentProjection.Value, out var size))
      canvasTransform.sizeDelta = size;
  }
}
