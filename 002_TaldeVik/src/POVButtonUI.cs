/*
 * A pooled clickable button for one point of view, holding an icon image and a view of the players
 * there. The nested Zenject memory pool strips click listeners, clears the player view, moves the
 * button to the origin and hides it on creation and despawn. On spawn it clears listeners and the
 * player view again and shows the button.
 */
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public partial class POVButtonUI : MonoBehaviour
{
    [SerializeField] public Button button;
    [SerializeField] public URLImage iconImage;
    [SerializeField] public PlayersAtPovView playersAtPovView;

    private void OnDestroy()
    {
        // Removes closures that spawners attached, so they do not outlive the button.
        this.button.onClick.RemoveAllListeners();
    }

    public class Pool : MemoryPool<POVButtonUI>
    {
        protected override void OnCreated(POVButtonUI item)
        {
            item.button.onClick.RemoveAllListeners();
            item.transform.position = Vector3.zero;
            item.playersAtPovView.Clear();
            item.gameObject.SetActive(false);
        }

        protected override void OnDespawned(POVButtonUI item)
        {
            item.button.onClick.RemoveAllListeners();
            item.transform.position = Vector3.zero;
            item.playersAtPovView.Clear();
            item.gameObject.SetActive(false);
        }

        /// <summary>
        /// Position is not reset on spawn, because the spawner sets position and rotation right
        /// after Spawn.
        /// </summary>
        protected override void Reinitialize(POVButtonUI item)
        {
            item.button.onClick.RemoveAllListeners();
            item.playersAtPovView.Clear();
            item.gameObject.SetActive(true);
        }
    }
}
