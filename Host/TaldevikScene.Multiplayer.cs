/*
 * Scene "Taldevik", multiplayer part: the PUN callback relay (PhotonNetworkEventDispatcher), the
 * LivatarManager that seats the user (alone, or with an avatar in a Photon room), and the avatar
 * customization installer with its menu prefab (it installs only when the build configuration has
 * Multiplayer and CustomizationEnabled). The assets: the prefabs that PhotonNetwork.Instantiate
 * loads from Resources ("LivatarController", "PhotonVoiceController") and the customization
 * bundle's collection ("FansCollection": the models, hats and logos the backend's catalogue names).
 */
using System.Collections.Generic;
using TaldeVik.Core;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Multiplayer.Voice;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void MultiplayerAssets()
        {
            EngineLoop.Assets["LivatarController"] = LivatarControllerPrefab();
            EngineLoop.Assets["PhotonVoiceController"] = PhotonVoiceControllerPrefab();
            EngineLoop.Assets["FansCollection"] = FansCollection();
            PlayerIconParts(((GameObject)EngineLoop.Assets["Prefabs/LivatarHalo"]).GetComponentInChildren<PlayerIcon>(true));
        }

        /// <summary>The parts of a player icon: the anonymous picture (tinted with the avatar's colour) or the
        /// signed-in user's picture, in a border.</summary>
        static void PlayerIconParts(PlayerIcon icon)
        {
            Set(icon, "root", icon.gameObject);
            var anonymous = Child<Image>(icon.gameObject, "Default");
            Set(icon, "defaultProfileRoot", anonymous.gameObject);
            Set(icon, "defaultProfileImage", anonymous);
            var social = Child<URLImage>(icon.gameObject, "Social");
            social.gameObject.AddComponent<RawImage>();
            Set(icon, "socialProfileRoot", social.gameObject);
            Set(icon, "socialProfileImage", social);
            Set(icon, "pictureBorder", Child<Image>(icon.gameObject, "Border"));
        }

        static void MultiplayerObjects(List<MonoInstaller> installers)
        {
            new GameObject("PhotonNetworkEventDispatcher").AddComponent<PhotonNetworkEventDispatcher>();
            new GameObject("LivatarManager").AddComponent<LivatarManager>();
            var customization = new GameObject("AvatarCustomization");
            var installer = customization.AddComponent<AvatarCustomizationInstaller>();
            Set(installer, "customizationMenuPrefab", CustomizationMenuPrefab().GetComponent<CustomizationMenu>());
            Set(installer, "customizationMenuPin", Child<Transform>(customization, "MenuPin"));
            installers.Add(installer);
        }

        static GameObject LivatarControllerPrefab()
        {
            var prefab = EngineLoop.NewAsset("LivatarController");
            prefab.AddComponent<ZenAutoInjecter>();
            prefab.AddComponent<PhotonView>();
            prefab.AddComponent<PhotonTransformView>();
            var controller = prefab.AddComponent<LivatarController>();
            var hologram = EngineLoop.NewAsset("HologramController");
            hologram.AddComponent<AvatarShaderController>();
            hologram.AddComponent<AvatarShaderVoiceEffect>();
            Set(controller, "hologramController", hologram);
            return prefab;
        }

        static GameObject PhotonVoiceControllerPrefab()
        {
            var prefab = EngineLoop.NewAsset("PhotonVoiceController");
            var view = prefab.AddComponent<PhotonView>();
            var recorder = prefab.AddComponent<PhotonVoiceRecorder>();
            var audio = prefab.AddComponent<AudioSource>();
            var speaker = prefab.AddComponent<PhotonVoiceSpeaker>();
            var controller = prefab.AddComponent<LivatarPhotonVoiceController>();
            Set(controller, "_photonView", view);
            Set(controller, "speaker", speaker);
            Set(controller, "_audioSource", audio);
            Set(controller, "recorder", recorder);
            return prefab;
        }

        /// <summary>The collection of the "fans" customization bundle: a model per model selection (with the pins the
        /// builder looks up), a hat per hat selection and a texture per logo selection.</summary>
        static CustomizationAssetCollection FansCollection()
        {
            var collection = ScriptableObject.CreateInstance<CustomizationAssetCollection>();
            collection.name = "FansCollection";
            collection.collectionID = "fans";
            collection.attributes = new[]
            {
                Attribute(CustomizationManager.MODEL_ATTRIBUTE_ID, "model-1", AvatarModel("model-1"), "model-2", AvatarModel("model-2")),
                Attribute(CustomizationManager.HAT_ATTRIBUTE_ID, "hat-1", Hat("hat-1"), "hat-2", Hat("hat-2")),
                Attribute(CustomizationManager.LOGO_ATTRIBUTE_ID, "logo-1", new Texture2D(1, 1) { name = "logo-1" }, "logo-2", new Texture2D(1, 1) { name = "logo-2" })
            };
            return collection;
        }

        static CustomizationAssetAttribute Attribute(string attributeId, string id1, Object asset1, string id2, Object asset2)
        {
            return new CustomizationAssetAttribute
            {
                attributeID = attributeId,
                selections = new[]
                {
                    new CustomizationAsset { selectionID = id1, asset = asset1 },
                    new CustomizationAsset { selectionID = id2, asset = asset2 }
                }
            };
        }

        static GameObject AvatarModel(string name)
        {
            var model = EngineLoop.NewAsset(name);
            var animator = Child<Animator>(model, "Animator").gameObject;
            var body = Child<MeshRenderer>(model, "Body").gameObject;
            var glasses = Child<MeshRenderer>(model, "Glasses").gameObject;
            var referencer = model.AddComponent<AssetBundleReferencer>();
            var references = new List<AssetBundleReferencer.AssetBundleReference>();
            foreach (var pair in new[]
            {
                new KeyValuePair<string, GameObject>("animator", animator),
                new KeyValuePair<string, GameObject>("hatPin", Child<Transform>(model, "HatPin").gameObject),
                new KeyValuePair<string, GameObject>("mouthPin", Child<Transform>(model, "MouthPin").gameObject),
                new KeyValuePair<string, GameObject>("renderers", body),
                new KeyValuePair<string, GameObject>("glasses", glasses),
                new KeyValuePair<string, GameObject>("selfieCamera", Child<Transform>(model, "SelfieCameraPin").gameObject),
                new KeyValuePair<string, GameObject>("haloPin", Child<Transform>(model, "HaloPin").gameObject)
            })
            {
                references.Add(new AssetBundleReferencer.AssetBundleReference { key = pair.Key, references = new Object[] { pair.Value } });
            }
            Set(referencer, "references", references);
            return model;
        }

        static GameObject Hat(string name)
        {
            var hat = EngineLoop.NewAsset(name);
            hat.AddComponent<MeshRenderer>();
            return hat;
        }

        /// <summary>The avatar editor: three carousels (model, hat, logo), colour buttons, the name with its random
        /// button, randomize, save and cancel, the signed-in user's picture, its own avatar builder, and the
        /// toggle that opens and closes it.</summary>
        static GameObject CustomizationMenuPrefab()
        {
            var prefab = EngineLoop.NewAsset("CustomizationMenu");
            var menu = prefab.AddComponent<CustomizationMenu>();
            var builder = Child<LivatarBuilder>(prefab, "LivatarBuilder");
            builder.shaderController = builder.gameObject.AddComponent<AvatarShaderController>();
            var selfieCamera = EngineLoop.NewAsset("SelfieCamera");
            selfieCamera.AddComponent<SelfieCamera>();
            Set(builder, "selfieCameraPrefab", selfieCamera);
            Set(menu, "livatarBuilder", builder);

            var gui = Serialized(menu, "guiElements");
            Set(gui, "saveButton", Child<Button>(prefab, "Save"));
            Set(gui, "modelSelector", Selector(prefab, "ModelSelector"));
            Set(gui, "hatSelector", Selector(prefab, "HatSelector"));
            Set(gui, "logoSelector", Selector(prefab, "LogoSelector"));
            var colorType = gui.GetType().DeclaringType.GetNestedType("CustomizationColorButton", System.Reflection.BindingFlags.NonPublic);
            var colors = System.Array.CreateInstance(colorType, 3);
            for (int i = 0; i < colors.Length; i++)
            {
                var colorButton = System.Activator.CreateInstance(colorType, true);
                var button = Child<Button>(prefab, "Color" + i);
                Set(colorButton, "button", button);
                Set(colorButton, "image", button.gameObject.AddComponent<Image>());
                colors.SetValue(colorButton, i);
            }
            Set(gui, "colorButtons", colors);
            Set(gui, "randomNameButton", Child<Button>(prefab, "RandomName"));
            Set(gui, "nameText", Child<Text>(prefab, "Name"));
            Set(gui, "randomizeButton", Child<Button>(prefab, "Randomize"));
            Set(gui, "cancelButton", Child<Button>(prefab, "Cancel"));
            var social = new CustomizationMenu.SocialViewGUIElements { root = new GameObject("Social") };
            social.root.transform.SetParent(prefab.transform, false);
            social.profileImage = Child<URLImage>(social.root, "ProfileImage");
            social.profileImage.gameObject.AddComponent<RawImage>();
            Set(gui, "socialElements", social);

            var toggle = Child<CustomizationViewController>(prefab, "Toggle");
            Set(toggle, "customizationMenu", menu);
            Set(toggle, "animator", toggle.gameObject.AddComponent<Animator>());
            Set(toggle, "toggleTrigger", toggle.gameObject.AddComponent<ObservableEventTrigger>());
            return prefab;
        }

        static CustomizationMenuSelector Selector(GameObject parent, string name)
        {
            var selector = Child<CustomizationMenuSelector>(parent, name);
            var gui = Serialized(selector, "guiElements");
            Set(gui, "rightArrow", Child<Button>(selector.gameObject, "Right"));
            Set(gui, "leftArrow", Child<Button>(selector.gameObject, "Left"));
            var paginator = Child<Transform>(selector.gameObject, "Paginator");
            Set(gui, "paginatorRoot", paginator);
            var icons = new RawImage[5];
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i] = Child<RawImage>(paginator.gameObject, "Icon" + i);
                icons[i].transform.localPosition = new Vector3(i, 0f, 0f);
            }
            Set(gui, "iconViews", icons);
            return selector;
        }

        /// <summary>The value of a serialized field of a nested [Serializable] class, made if the field is empty.</summary>
        static object Serialized(object target, string field)
        {
            var f = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            var value = f.GetValue(target);
            if (value == null)
            {
                value = System.Activator.CreateInstance(f.FieldType, true);
                f.SetValue(target, value);
            }
            return value;
        }
    }
}
