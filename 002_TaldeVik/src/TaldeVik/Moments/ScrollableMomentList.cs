/*
 * Binds the generic data-driven scroll to ActionMoment data. Each scroll element forwards its
 * moment to an IReceiver component found on its child object.
 */
using TaldeVik.Core;
using TaldeVik.UI;
using TaldeVik.Utils;
using UnityEngine;
using Zenject;

namespace TaldeVik.Moments
{
    public class ScrollableMomentList : LLDataDrivenScroll<ActionMoment>
    {

    }

    public class ScrollableMomentItem : MonoBehaviour, ILLScrollElement<ActionMoment>
    {
        [SerializeField] private GameObject child = null;

        private TaldeVik.Customization.IReceiver<ActionMoment> receiver = null;

        public void Init(ActionMoment data)
        {
            // The receiver is looked up once and cached, so later Init calls on a reused element
            // skip GetComponent.
            if (receiver == null)
            {
                receiver = child.GetComponent<Customization.IReceiver<ActionMoment>>();
            }
            receiver.Receive(data);
        }
    }
}
