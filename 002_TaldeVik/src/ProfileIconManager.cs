/*
 * Keeps each player's loaded profile and applies it to the icon UIs that show that player. An icon
 * registered before its player's profile arrives waits in orphanedIcons. It is filled in when
 * ProfileManager.profileLoaded fires for that player. An icon registered after the profile arrives
 * is filled in at once. Awake sets the static instance, so icons must register after Awake has
 * run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileIconManager : MonoBehaviour
{
    public string iconSpriteResourcePath = "Textures/Profiles/";
    public static ProfileIconManager instance { get; private set; }
    private Dictionary<PhotonPlayer, ProfileManager.ProfileData> profilesData = new Dictionary<PhotonPlayer, ProfileManager.ProfileData>();
    private Dictionary<PhotonPlayer, List<ProfileIconUI>> orphanedIcons = new Dictionary<PhotonPlayer, List<ProfileIconUI>>();

    void Awake()
    {
        instance = this;
        ProfileManager.profileLoaded += HandleProfileLoaded;
    }

    void OnDestroy()
    {
        ProfileManager.profileLoaded -= HandleProfileLoaded;
    }

    void HandleProfileLoaded(PhotonPlayer player, ProfileManager.ProfileData profile)
    {
        // A later load for the same player overwrites the stored profile, but only waiting icons
        // are refreshed by it.
        if(!profilesData.ContainsKey(player))
        {
            profilesData.Add(player, null);
        }

        profilesData[player] = profile;
        if(orphanedIcons.ContainsKey(player))
        {
            foreach(var iconUI in orphanedIcons[player])
            {
                ApplyProfileData(profile, iconUI);
            }
            // Waiting icons are dropped once filled, so a later profile load for this player does
            // not reach them again.
            orphanedIcons.Remove(player);
        }
    }

    public void RegisterNewOrphanedUI(PhotonPlayer player, ProfileIconUI iconUI)
    {
        if(!profilesData.ContainsKey(player))
        {
            if(!orphanedIcons.ContainsKey(player))
            {
                orphanedIcons.Add(player, new List<ProfileIconUI>());
            }
            orphanedIcons[player].Add(iconUI);
        }
        else
        {
            ApplyProfileData(profilesData[player], iconUI);
        }
    }

    private void ApplyProfileData(ProfileManager.ProfileData profileData, ProfileIconUI iconUI)
    {
        // Icons without a name text are skipped entirely, including their sprite. The sprite is
        // loaded from Resources at iconSpriteResourcePath followed by the profile's image name.
        if(iconUI.nameText != null)
        {
            iconUI.nameText.text = profileData.playerName;
            iconUI.iconImage.sprite = Resources.Load<Sprite>(this.iconSpriteResourcePath + profileData.imageName);       
        }
    }
}
