/*
 * Scrolls a ScrollRect so that the element at a requested data index moves to the center pin. It
 * keeps the latest range published by the range signal and turns each jump request into a target
 * position on the scroll axis. It then tweens linearly, passing each step's delta to the policy's
 * AddScroll. Indices beyond the spawned children are estimated from the average element size.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.UI
{
    public class ScrollJumpController : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Transform centerPin;

        private const float MinJumpTime = 1f;
        private const float JumpSpeed = 0.01f;

        [Inject]
        void Construct(ScrollRangeUpdatedSignal scrollRangeUpdatedSignal, ScrollPolicyFactory scrollPolicyFactory, ScrollJumpSignal scrollJumpSignal)
        {
            ElementRange currentRange = null;
            scrollRangeUpdatedSignal.AsObservable.TakeUntilDestroy(this)
                                    .Subscribe((range) => { currentRange = range; });

            var policy = scrollPolicyFactory.Create(scrollRect);

            // Jumps are ignored while the content is empty, since every branch reads a child's
            // position.
            scrollJumpSignal.AsObservable.Where((_) => scrollRect.content.childCount > 0)
                            .TakeUntilDestroy(this)
                            .Subscribe(index =>
                            {
                                var centerPoint = policy.GetPos(centerPin.position);
                                var jumpBackToStart = index < currentRange.min;
                                var jumpForwardToEnd = index > currentRange.max;

                                float targetScroll;
                                if (jumpForwardToEnd)
                                {
                                    // Average element extent; for example, content of 1000 units
                                    // over 10 children gives 100.
                                    var perElementScroll = policy.GetSize(scrollRect.content.GetWorldRect()) / scrollRect.content.childCount;
                                    var totalElementsAway = index - currentRange.max;
                                    var lastScroll = policy.GetPos(((RectTransform) scrollRect.content.GetChild(scrollRect.content.childCount - 1)).GetWorldRect().center);
                                    // Extrapolates past the last child by the number of missing
                                    // elements, signed by the policy so the target lies toward the
                                    // list's end.
                                    targetScroll = lastScroll + (totalElementsAway * perElementScroll * policy.ScrollDirectionMultiplier);
                                }
                                else if (jumpBackToStart)
                                {
                                    var perElementScroll = policy.GetSize(scrollRect.content.GetWorldRect()) / scrollRect.content.childCount;
                                    var totalElementsAway = currentRange.min - index;

                                    var firstScroll = policy.GetPos(((RectTransform) scrollRect.content.GetChild(0)).GetWorldRect().center);
                                    targetScroll = firstScroll - (totalElementsAway * perElementScroll * policy.ScrollDirectionMultiplier);
                                }
                                else
                                {
                                    // Children are ordered by data index starting at
                                    // currentRange.min, so this offset selects the matching child.
                                    var localIndex = index - currentRange.min;
                                    targetScroll = policy.GetPos(((RectTransform) scrollRect.content.GetChild(localIndex)).GetWorldRect().center);
                                }

                                var jumpDistance = targetScroll - centerPoint;
                                jumpDistance *= policy.ScrollDirectionMultiplier;
                                // The tween runs from 0 to jumpDistance, and the setter forwards
                                // only the change since the last step, so the deltas sum to the
                                // full distance.
                                var currentScroll = 0f;

                                // Takes at least MinJumpTime seconds and longer for far jumps; for
                                // example, 300 units gives max(1, 3) = 3 seconds.
                                var jumpTime = Mathf.Max(MinJumpTime, JumpSpeed * Mathf.Abs(jumpDistance));
                                DOTween.To(() => currentScroll, (newScroll) =>
                                    {
                                        policy.AddScroll(newScroll - currentScroll);
                                        currentScroll = newScroll;
                                    }, jumpDistance, jumpTime)
                                    .SetEase(Ease.Linear);
                            });
        }
    }
}
