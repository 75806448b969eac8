/*
 * Animates the main menu backdrop each frame. A league icon's background fades in while its button
 * sprite is held down and fades out otherwise. The two lights blend toward that icon's two colors,
 * or toward white when none is held.
 */
using TaldeVik;
using System.Collections;
using UnityEngine;

public class MainMenu : Coroutiner
{
	[System.Serializable]
	public class LeagueIconData
	{
		public VRButton			vrButton;
		public VRButtonSprite	vrButtonSprite;
		public CanvasGroup		backgroundImage;
		public Color			color1;
		public Color			color2;
		[HideInInspector]
		public bool				isDown;
	}

	public Light				rLight;
	public Light				lLight;
	public LeagueIconData[]		leagueIconData;

	void Start()
	{
		StartPersistentCoroutine(ChangeBackgroundCoroutine());
	}

	IEnumerator ChangeBackgroundCoroutine()
	{
		while (true)
		{
			LeagueIconData currentLeagueData = null;

			foreach (LeagueIconData iconData in leagueIconData)
			{
				if (iconData.vrButtonSprite.isDown)
				{
					// Alpha changes by one per second of realDeltaTime; if several icons are down,
					// the last one in the array sets the light colors.
					iconData.backgroundImage.alpha = iconData.backgroundImage.alpha + 1 * realDeltaTime;

					currentLeagueData = iconData;
				}
				else
				{
					iconData.backgroundImage.alpha = iconData.backgroundImage.alpha - 1 * realDeltaTime;
				}

			}

			if (currentLeagueData != null)
			{
				// A factor of 5 × realDeltaTime closes about a twelfth of the remaining gap per
				// frame at 60 fps.
				lLight.color = Color.Lerp(lLight.color, currentLeagueData.color1, 5 * realDeltaTime);
				rLight.color = Color.Lerp(rLight.color, currentLeagueData.color2, 5 * realDeltaTime);

				lLight.intensity = rLight.intensity = Mathf.Lerp(rLight.intensity, 8, 5 * realDeltaTime);
			}
			else
			{
				lLight.color = Color.Lerp(lLight.color, Color.white, 5 * realDeltaTime);
				rLight.color = Color.Lerp(rLight.color, Color.white, 5 * realDeltaTime);

				lLight.intensity = rLight.intensity = Mathf.Lerp(rLight.intensity, 8, 5 * realDeltaTime);

			}

			yield return null;
		}
	}
}
