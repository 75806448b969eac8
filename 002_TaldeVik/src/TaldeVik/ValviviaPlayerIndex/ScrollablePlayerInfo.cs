/*
 * Adapts a prefab row for the virtualized scrollable list. A row reports its own GameObject and
 * its RectTransform height as its size, and on activation forwards its PlayerInfo to the first
 * IReceiver found among itself and its children.
 */
using UnityEngine;

namespace TaldeVik.ValviviaPlayerIndex
{
    public class ScrollablePlayerInfo : VirtualizedScrollableList<PlayerInfo>.ListItemBase
    {
        public override GameObject GetRootObject()
        {
            return gameObject;
        }

        public override float GetSize()
        {
            return this.GetComponent<RectTransform>().rect.height;
        }

        public override void Activate(PlayerInfo dataSource)
        {
            var receiver = this.GetComponentInChildren<TaldeVik.Customization.IReceiver<PlayerInfo>>();
            receiver.Receive(dataSource);
        }
    }

    /// <summary>
    /// This is a PlayerInfo-typed list for scene assignment and adds nothing of its own.
    /// </summary>
    public class ScrollablePlayerInfoList : VirtualizedScrollableList<PlayerInfo>
    {

    }
}
