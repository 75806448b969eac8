/*
 * Gives the local player a profile from placeholderProfileData and shares profiles through Photon
 * player custom properties. Start waits until the client is in a room, plus one more frame. It
 * then collects the indices other players already hold, claims the lowest free one and writes its
 * id, image name and name to the local player's properties. Finally it raises profileLoaded for
 * each remote player that already has a profile. Later property updates that carry an image name
 * raise profileLoaded again and, in multiplayer, show a join notification.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ProfileManager : MonoBehaviour
{
    [SerializeField]
    ProfileData[] placeholderProfileData;

    public static event System.Action<PhotonPlayer, ProfileData> profileLoaded;

    private ProfileData myProfileData;

    IEnumerator Start()
    {
        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }

        //we need to wait for roomCustomProperties on latejoin situation, so + 1
        yield return null;

        int profileDataIndex = -1;
        List<int> takenIDs = new List<int>();
        // Ids are stored as strings, which is why they are parsed back here. For example, players
        // holding 0 and 2 leave 1 as the first free index.
        foreach (var player in PhotonNetwork.playerList)
        {
            if (player.customProperties["PROFILE_ID_KEY"] != null)
            {
                int id = int.Parse(player.customProperties["PROFILE_ID_KEY"].ToString());
                takenIDs.Add(id);
            }
        }

        for(int i = 0; i < this.placeholderProfileData.Length; i++)
        {
            if (!takenIDs.Contains(i))
            {
                profileDataIndex = i;
                break;
            }
        }

        this.myProfileData = this.placeholderProfileData[profileDataIndex];
        this.SetProfileData(PhotonNetwork.player, profileDataIndex);

        if(profileLoaded != null)
        {
            // The local player is skipped here; only remote players who already had profiles are
            // announced.
            foreach(var player in PhotonNetwork.playerList)
            {
                if (player.isLocal)
                    continue;
                
                var data = GetProfileData(player);
                if(data != null)
                {
                    profileLoaded(player, data);
                }
            }
        }
        else
        {       
            Debug.Log("profileLoaded is null");
        }
    }

    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // Photon passes the player at index 0 and the changed properties at index 1.
        Hashtable props = playerAndUpdatedProps[1] as Hashtable;
        // Only updates that include the image name key count as a profile arriving.
        if (props != null && props.ContainsKey("PROFILE_IMAGE_NAME_KEY"))
        {
            PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
            var data = GetProfileData(player);

            if (!NetworkedSceneManager.instance.IsSinglePlayer())
            {
                this.ShowNotification(player, data);
            }

            if (data != null && profileLoaded != null)
            {
                // This raises the event only when there is at least one subscriber.
                profileLoaded(player, data);
            }
        }
    }

    void ShowNotification(PhotonPlayer loadedPlayer, ProfileData data)
    {
        // The local player gets no notification about its own profile.
        if (loadedPlayer.ID != NetworkUtils.player.ID)
        {
            var parameters = new NotificationUI.NotificationParameters();
            parameters.text = data.playerName + " has joined!";
            parameters.spriteImageName = ProfileIconManager.instance.iconSpriteResourcePath + data.imageName;
            NotificationUI.instance.CreateNotification(parameters);
        }
    }

    /// <summary>
    /// Whether a profile exists is decided by the id key alone. The image and name keys are then
    /// read on the assumption that SetProfileData wrote all three together.
    /// </summary>
    public static ProfileData GetProfileData(PhotonPlayer player)
    {
        if (!player.customProperties.ContainsKey("PROFILE_ID_KEY"))
        {
            return null;
        }

        return new ProfileData()
        {
            imageName = player.customProperties["PROFILE_IMAGE_NAME_KEY"].ToString(),
            playerName = player.customProperties["PROFILE_PLAYER_NAME_KEY"].ToString()
        };
    }

    void SetProfileData(PhotonPlayer player, int profileIndex)
    {
        var data = this.placeholderProfileData[profileIndex];
        var profileProps = new Hashtable();
        profileProps.Add("PROFILE_ID_KEY", profileIndex.ToString());
        profileProps.Add("PROFILE_IMAGE_NAME_KEY", data.imageName);
        profileProps.Add("PROFILE_PLAYER_NAME_KEY", data.playerName);

        // Setting the properties shares them with the room. This is how other clients'
        // OnPhotonPlayerPropertiesChanged handlers learn of this profile.
        player.SetCustomProperties(profileProps, null, false);
    }

    /// <summary>
    /// Serializable so the placeholder entries can be edited in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ProfileData 
    {
        public string imageName;
        public string playerName;
    }
} 
