/*
 * Fills the friends scroll list with UserManager's displayed users on Start, and again whenever an
 * LL_USER_REFRESH event brings a new set of users, showing a placeholder object when there are
 * none. The listener added in Awake is removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Social;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Multiplayer
{
	public class FriendsPanel : MonoBehaviour
	{
		[SerializeField] private GameObject _friendsListRoot = null;
		[SerializeField] private GameObject _noFriendsObject = null;

		[SerializeField] FriendDataScrollList _scrollList = null;

		[Inject] private UserManager userManager = null;

		private void Awake()
		{
			EventManager.AddListener<TaldeVikUserEventArgs>
			(
				Events.LL_USER_REFRESH,
				HandleFacebookUserRefresh
			);
		}

		private void Start()
		{
			PopulateList(userManager.GetDisplayedFriendsListUsers());
		}

		private void HandleFacebookUserRefresh(object sender, TaldeVikUserEventArgs e)
		{
			PopulateList(e.TaldeVikUsers);
		}

		private void PopulateList(IEnumerable<TaldeVikUser> users)
		{
			// A null or empty sequence shows the placeholder and leaves the scroll list's data
			// untouched, so its old rows stay inside the hidden root.
			if (users == null || !users.Any())
			{
				_noFriendsObject.SetActive(true);
				_friendsListRoot.SetActive(false);
				return;
			}

			_noFriendsObject.SetActive(false);
			_friendsListRoot.SetActive(true);

			_scrollList.InitializeAndUpdateData(users);			
		}

		private void OnDestroy()
		{
			EventManager.RemoveListener<TaldeVikUserEventArgs>
			(
				Events.LL_USER_REFRESH,
				HandleFacebookUserRefresh
			);
		}

	}
}
