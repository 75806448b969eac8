/*
 * Editor button that fires the scroll jump signal with the serialized index.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI.Demo
{
	public class DemoJumpController : MonoBehaviour
	{
		[SerializeField] int jumpToIndex;
		[Inject] ScrollJumpSignal jumpSignal;

		[Button(ButtonSizes.Small)]
		void Jump()
		{
			jumpSignal.Fire(jumpToIndex);
		}
	}
}
