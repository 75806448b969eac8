/*
 * Forwards Photon PUN network callbacks to static C# events, so any code can subscribe without
 * holding a reference to a scene object. PUN calls the private methods below by name on this
 * MonoBehaviour. Each method raises its matching event only when the event has subscribers. Awake
 * keeps one instance alive across scene loads, using a static flag shared by all instances.
 */
namespace TaldeVik.Multiplayer
{
	using System;
	using UnityEngine;

	public class PhotonNetworkEventDispatcher : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance to reach Awake; later instances find it true and remove
		/// themselves, so each callback is relayed once.
		/// </summary>
		private static bool instanceExists = false;

		/// <summary>
		/// Static, so subscribers stay referenced across scene loads until they remove their own
		/// handlers.
		/// </summary>
		public static event Action onJoinedRoom;

		public static event Action onLeftRoom;

		public static event Action<PhotonPlayer> onPhotonPlayerConnected;

		public static event Action<PhotonPlayer> onPhotonPlayerDisconnected;

		public static event Action<PhotonPlayer, ExitGames.Client.Photon.Hashtable> onPhotonPlayerPropertiesChanged;

		public static event Action<ExitGames.Client.Photon.Hashtable> onPhotonCustomRoomPropertiesChanged;

		public static event Action onDisconnectedFromPhoton;

		public static event Action onConnectedToMaster;

		public static event Action<object[]> onPhotonRandomJoinFailed;

		public static event Action<object[]> onPhotonJoinRoomFailed;

		public static event Action<object[]> onPhotonCreateRoomFailed;

		public static event Action<DisconnectCause> onFailedToConnectToPhoton;

		public static event Action<DisconnectCause> onConnectionFail;

		private void Awake()
		{
			if (instanceExists)
			{
				// DestroyImmediate on the component removes only this script and leaves its
				// GameObject in place; the return skips the persistence steps.
				DestroyImmediate(this);
                
				return;
			}

			// Detaches to the scene root because DontDestroyOnLoad only applies to root
			// GameObjects.
			transform.SetParent(null);
			DontDestroyOnLoad(gameObject);
			instanceExists = true;
		}

		private void OnJoinedRoom()
		{
			// The null check avoids a NullReferenceException when nobody has subscribed; every
			// relay below uses the same pattern.
			if (onJoinedRoom != null)
				onJoinedRoom();
		}

		private void OnLeftRoom()
		{
			if (onLeftRoom != null)
				onLeftRoom();
		}

		private void OnPhotonPlayerConnected(PhotonPlayer otherPlayer)
		{
			if (onPhotonPlayerConnected != null)
				onPhotonPlayerConnected(otherPlayer);
		}

		private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
			if (onPhotonPlayerDisconnected != null)
				onPhotonPlayerDisconnected(otherPlayer);
		}

		private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
			if (onPhotonPlayerPropertiesChanged != null)
			{
				// The player sits at index 0 and its changed properties at index 1; the as casts
				// yield null instead of throwing if either has another type.
				PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
				ExitGames.Client.Photon.Hashtable propertiesThatChanged
					= playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
				onPhotonPlayerPropertiesChanged(player, propertiesThatChanged);
			}
		}

		private void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{
			if (onPhotonCustomRoomPropertiesChanged != null)
				onPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
		}

		private void OnDisconnectedFromPhoton()
		{
			if (onDisconnectedFromPhoton != null)
				onDisconnectedFromPhoton();
		}

		private void OnConnectedToMaster()
		{
			if (onConnectedToMaster != null)
				onConnectedToMaster();
		}

		/// <summary>
		/// The array is passed on unchanged, and listeners unpack the code and message themselves.
		/// </summary>
		private void OnPhotonRandomJoinFailed(object[] codeAndMessage)
		{
			if (onPhotonRandomJoinFailed != null)
				onPhotonRandomJoinFailed(codeAndMessage);
		}

		private void OnPhotonJoinRoomFailed(object[] cause)
		{
			if (onPhotonJoinRoomFailed != null)
				onPhotonJoinRoomFailed(cause);
		}

		private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			if (onPhotonCreateRoomFailed != null)
				onPhotonCreateRoomFailed(codeAndMsg);
		}

		private void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			if (onFailedToConnectToPhoton != null)
				onFailedToConnectToPhoton(cause);
		}

		private void OnConnectionFail(DisconnectCause cause)
		{
			if (onConnectionFail != null)
				onConnectionFail(cause);
		}
	}
}
