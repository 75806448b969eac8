/*
 * Scroll list of TaldeVikUser rows that sorts users by social state, puts each row's toggle into
 * one ToggleGroup and tracks the row currently toggled on. While IsScrolling is true, a per-frame
 * observable switches that toggle off, fires its change event and clears the tracked row, so
 * scrolling drops the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Analytics;
using TaldeVik.Multiplayer;
using TaldeVik.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Zenject;


namespace TaldeVik.Social
{
	public class FriendDataScrollList : LLDataDrivenScroll<TaldeVikUser>, IScrollHandler, IPointerExitHandler
	{
		[SerializeField]
		private ToggleGroup toggleGroup = null;
		
		IDisposable disposable;
		FriendListItem currentItem;
		
		[Inject]
		SocialManager socialManager = null;
		
		private List<FriendListItem> activeFriendList = new List<FriendListItem>();

		public void InitializeAndUpdateData(IEnumerable<TaldeVikUser> users)
		{
			// Disposing the previous per-frame subscription keeps repeated calls from stacking
			// several of them.
			if (disposable != null)
				disposable.Dispose();
			
			UpdateData(Sort(users.ToArray()));
			activeFriendList.Clear();

			foreach (var elem in GetActiveItems())
			{
				var item = elem.GetComponent<FriendListItem>();
				item.toggle.group = toggleGroup;
				item.toggle.OnValueChangedAsObservable()
					.TakeUntilDestroy(item)
					.Subscribe(isOn =>
					{
						if (isOn)
	                     currentItem = item;
					});
                activeFriendList.Add(item);
			}
			
			disposable = Observable.EveryUpdate()
				.TakeUntilDestroy(this)
				.Where(_ => currentItem != null)
				.Where(_ => IsScrolling)
				.Subscribe(_ =>
				{
					currentItem.toggle.isOn = false;
                    currentItem.toggle.onValueChanged.Invoke(false);
					currentItem = null;
				});
		}

		private List<TaldeVikUser> Sort(TaldeVikUser[] users)
		{
			// Ordering ascending and then reversing puts true keys first at every level. First
			// come pending requests where IsFriendRequestSender holds, then users with a room
			// invitation who are not already invited, then connected users without a pending
			// request, then other pending requests. Among remaining ties, offline users come
			// before online ones. Reverse also flips the input order of fully equal users.
			return users
				.OrderBy(user => user.Relationship == Relationship.Pending && socialManager.IsFriendRequestSender(user.Id))
				.ThenBy(user => user.RoomInvitation != null && !socialManager.UserAlreadyInvitedToRoom(user.Id))
				.ThenBy(user => user.SocialData.IsConnected && user.Relationship != Relationship.Pending)
				.ThenBy(user => user.Relationship == Relationship.Pending && !socialManager.IsFriendRequestSender(user.Id))
				.ThenBy(user => !user.SocialData.IsConnected)
				.Reverse()
				.ToList();
		}

		public void OnScroll(PointerEventData eventData)
		{
			base.OnScroll(eventData);
		}

		public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
		{
		}
	}
}
