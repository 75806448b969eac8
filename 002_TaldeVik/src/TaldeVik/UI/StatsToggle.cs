/*
 * Button that fades one stats panel in or out and sets a matching Active flag on its Animator;
 * LiveStatsController enables and shows all toggles together.
 */
using DG.Tweening;
using TaldeVik.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
	[RequireComponent(typeof(Animator))]
	public class StatsToggle : MonoBehaviour
	{
		readonly int ACTIVEANIM = Animator.StringToHash("Active");

		Animator animator;

		[SerializeField]
		private Button toggleButton;

		CanvasGroup viewCanvas;

		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void Init(CanvasGroup viewCanvas)
		{
			// Each call adds another click listener.
			toggleButton.onClick.AddListener(OnStatToggle);
			this.viewCanvas = viewCanvas;
		}

		public void SetIsShowing(bool isShowing)
		{
			toggleButton.interactable = isShowing;
			animator.SetBool(ACTIVEANIM, isShowing);
		}

		private void OnStatToggle()
		{
			// Visibility is read from the panel's alpha, so a panel that is partly faded counts as
			// visible.
			var visible = viewCanvas.alpha > 0f;
			// The button stays disabled until the fade reports completion, so repeated clicks
			// cannot start overlapping fades.
			toggleButton.interactable = false;
			animator.SetBool(ACTIVEANIM, !visible);
			StartCoroutine(UnityUtils.FadePanel(viewCanvas, !visible, 1f, 1f, () =>
			{
				toggleButton.interactable = true;
			}));
		}
	}
}
