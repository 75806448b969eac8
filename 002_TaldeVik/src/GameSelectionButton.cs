/*
 * Game card helper: SetImage sends one path to every card image, and ShowPlayButton toggles this
 * button's own object.
 */
using TaldeVik.Core;
using UnityEngine;

public class GameSelectionButton : MonoBehaviour
{
	public GameObject parentCard;
	public URLImage[] cardImage;
	public Animator gameSelectionUIAnimator;

	public void SetImage(string path)
	{
		foreach (URLImage image in cardImage)
		{
			image.SetImage(path);
		}
	}

	public void ShowPlayButton(bool gameIsActive)
	{
		this.gameObject.SetActive(gameIsActive);
	}
}
