/*
 * Keeps local and remote user profile values, namely livatar customization, random name, social
 * data, selfie and display name. Each value sits behind a property controller and a broadcaster
 * that components subscribe to. Customization, random name and social data go through room
 * peer-to-peer controllers, while selfies and display names are derived locally from them. A
 * hidden LivatarBuilder renders a selfie for each customization change. A set of subscriptions
 * picks each user's display name from social data when connected and from the random name
 * otherwise.
 */
using UnityEngine;
using UniRx;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Configuration;

namespace TaldeVik.Multiplayer.Customization {
    /// <summary>
    /// Holds one user's social profile. Default builds a fresh disconnected instance with empty
    /// strings on every access.
    /// </summary>
    [System.Serializable]
    public class SocialData
    {
        public bool IsConnected;
        public string socialID;
        public string userName;
        public string displayName;
        public string profilePicURL;

        /// <summary>
        /// The parameter names differ from the fields: isOnline fills IsConnected and socialName
        /// fills displayName.
        /// </summary>
        public SocialData(bool isOnline, string socialID, string username, string socialName, string profilePicURL)
        {
            this.IsConnected = isOnline;
            this.socialID = socialID;
            this.userName = username;
            this.displayName = socialName;
            this.profilePicURL = profilePicURL;
        }

        public static SocialData Default { get { return new SocialData(false, string.Empty, string.Empty, string.Empty, string.Empty); } }
    }

    public class ProfileManager
    {
        const string CUSTOMIZATION_KEY = "Customization";
        const string RANDOM_NAME_KEY = "RandomName";
        const string SOCIAL_KEY = "ProfileSocial";

        public const string DEFAULT_NAME = "Default Duck";

        private readonly CustomizationManager customizationManager;
        public UserPropertyBroadcaster<LivatarCustomizationData> customizationBroadcaster { get; private set; }
        public UserPropertyBroadcaster<string> randomNameBroadcaster { get; private set; }
        public UserPropertyBroadcaster<SocialData> socialBroadcaster { get; private set; }
        public UserPropertyBroadcaster<Texture> selfieBroadcaster { get; private set; }
        public UserPropertyBroadcaster<string> displayNameBroadcaster { get; private set; }

        #region Private Properties

        RoomP2PPropertyController<LivatarCustomizationData> customizationController;
        RoomP2PPropertyController<string> randomNameController;
        RoomP2PPropertyController<SocialData> socialController;
        LocalPropertyController<Texture> selfieController;
        LocalPropertyController<string> displayNameController;

        LivatarBuilder livatarBuilderInstance;

        #endregion

        /// <summary>
        /// Every controller and broadcaster is built before any subscription is attached, because
        /// SubscribeDisplayNameController and the callbacks below read them.
        /// </summary>
        public ProfileManager(LivatarBuilder.Factory livatarBuilderFactory, CustomizationManager customizationManager)
        {
            // The builder is lifted 1000 units up, where its temporary selfie models are built,
            // and it is kept across scene loads.
            livatarBuilderInstance = livatarBuilderFactory.Create();
            livatarBuilderInstance.name = "SelfieLivatarBuilder";
            livatarBuilderInstance.transform.position = Vector3.up * 1000;
            Object.DontDestroyOnLoad(livatarBuilderInstance);

            customizationController = new RoomP2PPropertyController<LivatarCustomizationData>(true, CUSTOMIZATION_KEY, null);
            customizationBroadcaster = new UserPropertyBroadcaster<LivatarCustomizationData>(customizationController);

            randomNameController = new RoomP2PPropertyController<string>(true, RANDOM_NAME_KEY, DEFAULT_NAME);
            randomNameBroadcaster = new UserPropertyBroadcaster<string>(randomNameController);

            socialController = new RoomP2PPropertyController<SocialData>(false, SOCIAL_KEY, SocialData.Default);
            socialBroadcaster = new UserPropertyBroadcaster<SocialData>(socialController);

            selfieController = new LocalPropertyController<Texture>();
            selfieBroadcaster = new UserPropertyBroadcaster<Texture>(selfieController);

            displayNameController = new LocalPropertyController<string>();
            displayNameBroadcaster = new UserPropertyBroadcaster<string>(displayNameController);

            SubscribeDisplayNameController();

            // The selfie subscriptions are attached only after the random customization arrives
            // and is set as the local value. Each local customization produces a selfie stored as
            // the local selfie. For remote users, a null customization removes their selfie.
            // TakeSelfie's callback does not run when a model fails to load, so that user's stored
            // selfie stays as it was.
            customizationManager.GenerateRandomLivatarCustomizationData(true, true, true, true).Subscribe(randomCustomization =>
            {
                customizationBroadcaster.SetMyValue(randomCustomization);

                customizationBroadcaster.SubscribeMy(data =>
                {
                    livatarBuilderInstance.TakeSelfie(data, (texture) =>
                    {
                        selfieController.SetMyValue(texture);
                    });
                });

                customizationBroadcaster.SubscribeOther(othersData =>
                {
                    foreach (string id in othersData.Keys)
                    {
                        var data = othersData[id];
                        if (data == null)
                            selfieController.RemoveOtherValue(id);
                        else
                        {
                            livatarBuilderInstance.TakeSelfie(othersData[id], (texture) =>
                            {
                                selfieController.SetOtherValue(id, texture);
                            });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Mutates the stored SocialData instance in place to disconnected and sets it again. The
        /// local social handler in SubscribeDisplayNameController maps a disconnected value to the
        /// random name.
        /// </summary>
        public void ClearSocialData()
        {
            var current = socialController.MyValue;
            current.IsConnected = false;
            socialController.SetMyValue(current);
        }

        #region Private Functions

        /// <summary>
        /// A connected social profile wins, otherwise the random name is used. Both inputs are
        /// watched because either can change. For example, a random-name update while connected is
        /// ignored, and a later disconnect falls back to the current random name.
        /// </summary>
        private void SubscribeDisplayNameController()
        {
            randomNameBroadcaster.SubscribeMy(randomName =>
            {
                if (!socialController.MyValue.IsConnected)
                {
                    displayNameController.SetMyValue(randomName);
                }
            });

            socialBroadcaster.SubscribeMy(socialData =>
            {
                if (socialData.IsConnected)
                {
                    displayNameController.SetMyValue(socialData.displayName);
                }
                else
                {
                    displayNameController.SetMyValue(randomNameController.MyValue);
                }
            });

            // For each user in the change set, a random name applies only when that user has no
            // connected social data. A null name removes the user's display name.
            randomNameBroadcaster.SubscribeOther(diff =>
            {
                foreach (var otherID in diff.Keys)
                {
                    var otherName = diff[otherID];

                    bool hasSocialData = false;
                    if (socialController.TryGetOtherValue(otherID, out SocialData socialData))
                    {
                        hasSocialData = socialData.IsConnected;
                    }

                    if (!hasSocialData)
                    {
                        if (otherName == null)
                        {
                            displayNameController.RemoveOtherValue(otherID);
                        }
                        else
                        {
                            displayNameController.SetOtherValue(otherID, otherName);
                        }
                    }
                }
            });

            // A connected profile supplies the name; otherwise the user's random name is used if
            // known. With neither, the display name is removed, which also covers a null entry.
            socialBroadcaster.SubscribeOther(diff =>
            {
                foreach (var otherID in diff.Keys)
                {
                    var otherData = diff[otherID];
                    if (otherData != null && otherData.IsConnected)
                    {
                        displayNameController.SetOtherValue(otherID, otherData.displayName);
                    }
                    else
                    {
                        if (randomNameController.TryGetOtherValue(otherID, out string randomName))
                        {
                            displayNameController.SetOtherValue(otherID, randomName);
                        }
                        else
                        {
                            displayNameController.RemoveOtherValue(otherID);
                        }
                    }
                }
            });
        }
        #endregion
    }
}
