/*
 * Zenject factory that picks a scroll policy for each ScrollRect: rects with horizontal scrolling
 * enabled get HorizontalPolicy and all others get VerticalPolicy, each built by the container with
 * the ScrollRect as its constructor argument.
 */
using Zenject;

namespace TaldeVik.UI
{
    public class ScrollPolicyFactory: Factory<UnityEngine.UI.ScrollRect, IScrollPolicy>
    {
        public class Factory : IFactory<UnityEngine.UI.ScrollRect, IScrollPolicy>
        {
            [Inject] private DiContainer container;

            public IScrollPolicy Create(UnityEngine.UI.ScrollRect scrollRect)
            {
                IScrollPolicy scrollPolicy;
                // A rect with both axes enabled is treated as horizontal.
                if (scrollRect.horizontal)
                {
                    scrollPolicy = container.Instantiate<HorizontalPolicy>(new object[] { scrollRect });
                }
                else
                {
                    scrollPolicy = container.Instantiate<VerticalPolicy>(new object[] { scrollRect });
                }

                return scrollPolicy;
            }
        }
    }
}
