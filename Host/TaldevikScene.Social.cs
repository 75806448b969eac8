/*
 * Scene "Taldevik": the Social part. The social services (Facebook, the backend session, friends and
 * friend requests, Photon Chat messages and presence) are bound by SocialInstaller on the
 * ProjectContext; this part holds their views:
 * - the friends panel (FacebookSocialPanel): the Facebook connect view (FacebookConnectView) until the
 *   user is signed in, then the friends list (FriendsPanel over a FriendDataScrollList of
 *   FriendListItem rows, each a FacebookUserView with its friend-request, invite and join buttons) and
 *   the logout button;
 * - the main console's notification bar (a SimpleNotificationView registered for
 *   MainConsoleNotificationBar), where friend requests, their answers and room invites are shown with
 *   their Yes / No buttons;
 * - the "SocialTab" prefab of the table menu (made by TabBase.Factory when a game's tab list names it):
 *   the solo / public room panels, the user's own name, selfie and icon, the other players' views
 *   (SocialTabPlayerView with its add-friend button), the share button and the tab's tutorial.
 */
using System.Collections.Generic;
using TaldeVik.Core;
using TaldeVik.Multiplayer;
using TaldeVik.Notifications;
using TaldeVik.Social;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void SocialObjects(List<MonoInstaller> installers)
        {
            EngineLoop.Assets["SocialTab"] = SocialTabPrefab();

            var social = new GameObject("Social");
            social.AddComponent<RectTransform>();

            var bar = Child<RectTransform>(social, "MainConsoleNotificationBar").gameObject;
            NotificationView(bar);
            bar.AddComponent<NotificationViewBroadcaster>()._type = NotificationViewType.MainConsoleNotificationBar;

            var panelObject = Child<RectTransform>(social, "FacebookSocialPanel").gameObject;
            var panel = panelObject.AddComponent<FacebookSocialPanel>();
            var connect = Child<RectTransform>(panelObject, "Connect");
            Set(panel, "_connectPanel", connect);
            var connectView = connect.gameObject.AddComponent<FacebookConnectView>();
            Set(connectView, "_connectButton", Child<Button>(connect.gameObject, "ConnectButton"));
            Set(connectView, "_text", Child<Text>(connect.gameObject, "Text"));
            Set(connectView, "_loadingIndicator", Child<RectTransform>(connect.gameObject, "Loading").gameObject);

            var friends = Child<RectTransform>(panelObject, "Friends");
            Set(panel, "_friendsListPanel", friends);
            Set(panel, "logoutButton", Child<Button>(friends.gameObject, "Logout"));
            var friendsPanel = friends.gameObject.AddComponent<FriendsPanel>();
            Set(friendsPanel, "_noFriendsObject", Child<RectTransform>(friends.gameObject, "NoFriends").gameObject);
            var listRoot = Child<RectTransform>(friends.gameObject, "List").gameObject;
            Set(friendsPanel, "_friendsListRoot", listRoot);
            Set(friendsPanel, "_scrollList", FriendScrollList(listRoot));
        }

        /// <summary>The friends list: a vertical ScrollRect whose content lines up FriendListItem rows.</summary>
        static FriendDataScrollList FriendScrollList(GameObject parent)
        {
            var rect = Child<RectTransform>(parent, "FriendScrollList");
            rect.sizeDelta = new Vector2(300f, ScrollViewLength);
            var scrollRect = rect.gameObject.AddComponent<ScrollRect>();
            scrollRect.horizontal = false;
            scrollRect.vertical = true;
            var content = Child<RectTransform>(rect.gameObject, "Content");
            content.sizeDelta = new Vector2(300f, 0f);
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            scrollRect.content = content;
            var list = rect.gameObject.AddComponent<FriendDataScrollList>();
            Set(list, "childContainer", content);
            Set(list, "toggleGroup", rect.gameObject.AddComponent<ToggleGroup>());
            Set(list, "scrollElementPrefab", FriendListItemPrefab());
            return list;
        }

        static LayoutElement FriendListItemPrefab()
        {
            var prefab = EngineLoop.NewAsset("FriendListItem");
            prefab.AddComponent<RectTransform>();
            var layout = prefab.AddComponent<LayoutElement>();
            layout.minHeight = ScrollRowLength;
            var item = prefab.AddComponent<FriendListItem>();
            item.toggle = prefab.AddComponent<Toggle>();
            Set(item, "userView", FriendRowView(prefab));
            return layout;
        }

        static FacebookUserView FriendRowView(GameObject parent)
        {
            var view = Child<FacebookUserView>(parent, "User");
            var go = view.gameObject;
            Set(view, "_avatar", UrlImage(go, "Avatar"));
            Set(view, "_firstNameText", Child<Text>(go, "Name"));
            Set(view, "_descriptionText", Child<Text>(go, "Description"));
            foreach (var button in new[] { "_inviteButton", "_acceptInvite", "_rejectInvite", "_joinButton", "_unfriendButton",
                "_acceptFriendRequestButton", "_rejectFriendRequestButton", "_cancelFriendRequestButton" })
            {
                Set(view, button, Child<Button>(go, button.TrimStart('_')));
            }
            Set(view, "_inviteSentButton", Child<RectTransform>(go, "inviteSent").gameObject);
            Set(view, "_isOnlineImage", Child<Image>(go, "Online"));
            Set(view, "_invitePendingImage", Child<Image>(go, "InvitePending"));
            Set(view, "_isfbFriendImage", Child<Image>(go, "FacebookFriend"));
            Set(view, "_joinButtonCanvas", Child<CanvasGroup>(go, "JoinCanvas"));
            Set(view, "_inviteButtonCanvas", Child<CanvasGroup>(go, "InviteCanvas"));
            return view;
        }

        static GameObject SocialTabPrefab()
        {
            var prefab = EngineLoop.NewAsset("SocialTab");
            prefab.AddComponent<RectTransform>();
            var tab = prefab.AddComponent<SocialTab>();
            tab.tabButtonData = TabLabel("TABLE_MENU_SOCIAL");

            var solo = Child<CanvasGroup>(prefab, "SoloRoom");
            Set(tab, "soloRoomRoot", solo);
            Set(tab, "watchWithFansButton", Child<Button>(solo.gameObject, "WatchWithFans"));
            var room = Child<CanvasGroup>(prefab, "PublicRoom");
            Set(tab, "publicRoomRoot", room);
            Set(tab, "_joinNewFansButton", Child<Button>(room.gameObject, "JoinNewFans"));
            Set(tab, "_watchSoloButton", Child<Button>(room.gameObject, "WatchSolo"));
            Set(tab, "loadingRoot", Child<RectTransform>(prefab, "Loading").gameObject);

            var me = Child<RectTransform>(prefab, "Me").gameObject;
            Set(tab, "randomNameButton", Child<Button>(me, "RandomName"));
            Set(tab, "myNameText", Child<Text>(me, "Name"));
            Set(tab, "mySelfieImage", Child<RawImage>(me, "Selfie"));
            Set(tab, "myUserIcon", PlayerIconObject(me));
            var mute = Child<LocalVoiceMuteButton>(me, "Mute");
            Set(mute, "_button", mute.gameObject.AddComponent<Button>());
            Set(mute, "_mutedStateObject", Child<RectTransform>(mute.gameObject, "Muted").gameObject);
            Set(mute, "_unmutedStateObject", Child<RectTransform>(mute.gameObject, "Unmuted").gameObject);
            Set(tab, "_muteButton", mute);
            var muteStatus = Child<LocalVoiceMuteStatusView>(me, "MuteStatus");
            Set(muteStatus, "_regularMutedStatusObject", Child<RectTransform>(muteStatus.gameObject, "Muted").gameObject);
            Set(tab, "_muteStatus", muteStatus);

            var players = new SocialTabPlayerView[3];
            for (var i = 0; i < players.Length; i++)
            {
                players[i] = PlayerViewObject(room.gameObject, "Player" + (i + 1));
            }
            Set(tab, "otherPlayerViews", players);

            var share = Child<Button>(prefab, "Share");
            Set(tab, "sharingButton", share);
            Set(tab, "shareButtonBorder", Child<Image>(share.gameObject, "Border"));
            Set(tab, "socialTabTutorial", TutorialObject(prefab));
            return prefab;
        }

        static PlayerIcon PlayerIconObject(GameObject parent)
        {
            var icon = Child<PlayerIcon>(parent, "Icon");
            var root = Child<RectTransform>(icon.gameObject, "Root").gameObject;
            Set(icon, "root", root);
            var anonymous = Child<RectTransform>(root, "Default").gameObject;
            Set(icon, "defaultProfileRoot", anonymous);
            Set(icon, "defaultProfileImage", Child<Image>(anonymous, "Image"));
            var socialRoot = Child<RectTransform>(root, "Social").gameObject;
            Set(icon, "socialProfileRoot", socialRoot);
            Set(icon, "socialProfileImage", UrlImage(socialRoot, "Picture"));
            Set(icon, "pictureBorder", Child<Image>(root, "Border"));
            return icon;
        }

        static SocialTabPlayerView PlayerViewObject(GameObject parent, string name)
        {
            var view = Child<SocialTabPlayerView>(parent, name);
            var go = view.gameObject;
            Set(view, "nameText", Child<Text>(go, "Name"));
            Set(view, "image", Child<RawImage>(go, "Selfie"));
            Set(view, "playerIcon", PlayerIconObject(go));
            Set(view, "nameUIRoot", Child<RectTransform>(go, "NameRoot").gameObject);
            Set(view, "selfieUIRoot", Child<RectTransform>(go, "SelfieRoot").gameObject);
            Set(view, "iconRoot", Child<RectTransform>(go, "IconRoot").gameObject);

            var addFriend = Child<AddFriendComponent>(go, "AddFriend");
            Set(addFriend, "_vrButton", addFriend.gameObject.AddComponent<Button>());
            Set(addFriend, "_addFriendImage", Child<Image>(addFriend.gameObject, "Add"));
            Set(addFriend, "_removeFriendImage", Child<Image>(addFriend.gameObject, "Remove"));
            Set(addFriend, "_inactiveImage", Child<Image>(addFriend.gameObject, "Inactive"));
            Set(view, "_addFriendComponent", addFriend);

            var mute = Child<OtherUserVoiceMuteButton>(go, "Mute");
            Set(mute, "_button", mute.gameObject.AddComponent<Button>());
            Set(mute, "_mutedStateObject", Child<RectTransform>(mute.gameObject, "Muted").gameObject);
            Set(mute, "_unmutedStateObject", Child<RectTransform>(mute.gameObject, "Unmuted").gameObject);
            Set(mute, "_disabledStateObject", Child<RectTransform>(mute.gameObject, "Disabled").gameObject);
            Set(view, "_muteButton", mute);
            var muteStatus = Child<OtherUserMuteStatusView>(go, "MuteStatus");
            Set(muteStatus, "_regularMutedStatusObject", Child<RectTransform>(muteStatus.gameObject, "Muted").gameObject);
            Set(view, "_muteStatus", muteStatus);
            return view;
        }

        /// <summary>The tab's tutorial: pages of images (loaded from the game's socialTabTutorialConfigurationURL) in a paged scroll view.</summary>
        static SocialTabTutorial TutorialObject(GameObject parent)
        {
            var tutorial = Child<SocialTabTutorial>(parent, "Tutorial");
            var go = tutorial.gameObject;
            Set(tutorial, "loader", Child<RectTransform>(go, "Loader").gameObject);
            Set(tutorial, "titleTutorial", Child<Text>(go, "TitleTutorial"));
            Set(tutorial, "titleGetStartedWithVR", Child<Text>(go, "TitleGetStarted"));
            Set(tutorial, "pageControl", Child<HorizontalScrollSnap>(go, "Pages"));
            Set(tutorial, "contentHolder", Child<RectTransform>(go, "Content"));
            var page = EngineLoop.NewAsset("SocialTabTutorialPage");
            page.AddComponent<RectTransform>();
            page.AddComponent<RawImage>();
            Set(tutorial, "contentPrefab", page.AddComponent<URLImage>());
            Set(tutorial, "firstPage", Child<RectTransform>(go, "FirstPage").gameObject);
            Set(tutorial, "lastPage", Child<RectTransform>(go, "LastPage").gameObject);
            var pagination = Child<ToggleGroup>(go, "Pagination");
            Set(tutorial, "paginationHolder", pagination);
            Set(tutorial, "paginationButton", Child<Toggle>(pagination.gameObject, "Page"));
            foreach (var button in new[] { "nextButton", "previousButton", "firstPageButton", "lastPageButton", "closeButton", "skipButton" })
            {
                Set(tutorial, button, Child<Button>(go, button));
            }
            Set(tutorial, "borderImage", Child<Image>(go, "Border"));
            return tutorial;
        }
    }
}
