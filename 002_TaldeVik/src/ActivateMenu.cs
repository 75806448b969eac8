/*
 * Makes the attached VRButton, when pressed, activate the menu chosen in menuToActivate through
 * MainMenuManager's shared instance.
 */
using UnityEngine;

[RequireComponent(typeof(VRButton))]
public class ActivateMenu : MonoBehaviour
{
	[SerializeField] private MainMenuManager.MenuObject.MenuName menuToActivate;

	private void Start()
	{
		GetComponent<VRButton>().Init(() =>
		{
			MainMenuManager.Instance.Activate(menuToActivate, null, false);
		});
	}
}
