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

        private TaldeVik.Customization.IReceiver<ActionMoment> reciever = null;

        public void Init(ActionMoment data)
        {
            if (reciever == null)
            {
                reciever = child.GetComponent<Customization.IReceiver<ActionMoment>>();
            }
            reciever.Receive(data);
        }
    }
}
