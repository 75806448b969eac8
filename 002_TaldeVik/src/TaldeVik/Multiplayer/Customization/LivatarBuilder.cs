/*
 * Turns customization IDs into a livatar model with a hat, logo and color. Refresh runs
 * UpdateModel, UpdateHat, UpdateLogo and UpdateColor in that order and loads assets through the
 * customization manager. The model, hat and logo are skipped when their ID matches the stored
 * data. The model goes first because it supplies the hat pin and renderers the later steps use.
 * TakeSelfie reuses that path to build, photograph and tear down one model, and it calls Clear
 * before and after to reset all stored state.
 */
using UnityEngine;
using Zenject;
using System;
using System.Linq;
using TaldeVik.Configuration;

namespace TaldeVik.Multiplayer.Customization
{
    /// <summary>
    /// The default constructor gives the three IDs null strings and leaves color null.
    /// </summary>
    [System.Serializable]
    public class LivatarCustomizationData
    {
        public LivatarCustomizationID model;
        public LivatarCustomizationID hat;
        public LivatarCustomizationID logo;
        public string color;

        public LivatarCustomizationData()
        {
            this.model = new LivatarCustomizationID();
            this.hat = new LivatarCustomizationID();
            this.logo = new LivatarCustomizationID();
        }

        /// <summary>
        /// The IDs are structs and color is an immutable string, so the copy shares no mutable
        /// state with the source.
        /// </summary>
        public LivatarCustomizationData(LivatarCustomizationData customizationData)
        {
            this.model = customizationData.model;
            this.hat = customizationData.hat;
            this.logo = customizationData.logo;
            this.color = customizationData.color;
        }

        public override string ToString()
        {
            return $"<color='{color}'>Customization Data</color> \n" +
                $" HAT: {hat} \n" +
                $" MODEL: {model} \n" +
                $" LOGO: {logo} ";
        }
    }

    [System.Serializable]
    public struct LivatarCustomizationID
    {
        public string collectionID;
        public string attributeID;
        public string selectionID;

        public LivatarCustomizationID(string collectionID, string attributeID, string selectionID)
        {
            this.collectionID = collectionID;
            this.attributeID = attributeID;
            this.selectionID = selectionID;
        }

        /// <summary>
        /// Compares the three strings by value, so two default IDs, whose strings are all null, are
        /// equal.
        /// </summary>
        public bool ValueEquals(LivatarCustomizationID otherID)
        {
            return collectionID == otherID.collectionID && attributeID == otherID.attributeID && selectionID == otherID.selectionID;
        }

        public override string ToString()
        {
            return $"Collection ID: {collectionID}, SelectionID: {selectionID}, AttributeID: {attributeID}";
        }

        /// <summary>
        /// Picks a random collection whose attribute with this ID has any selections, then a random
        /// selection within it, and overwrites all three fields. Every collection must contain the
        /// attribute, since First throws otherwise. At least one collection must match, since
        /// Random.Range(0, 0) returns 0 and indexing an empty list throws. As a struct method, it
        /// changes only the variable it is called on, not copies of it.
        /// </summary>
        public void Randomize(System.Collections.Generic.List<CustomizationCollectionData> collectionsData, string attributeId)
        {
            var matches = collectionsData.FindAll(collection => collection.attributes.First(attribute => attribute.attributeID ==  attributeId).selections.Length > 0);
            var match = matches[UnityEngine.Random.Range(0, matches.Count)];
            var matchingAttribute = match.attributes.First(attribute => attribute.attributeID ==  attributeId);
            var randomIndex = UnityEngine.Random.Range(0, matchingAttribute.selections.Length);
            var selectionID = matchingAttribute.selections[randomIndex].selectionID;
            var newID = match.collectionID;
            this.attributeID = attributeId;
            this.collectionID = newID;
            this.selectionID = selectionID;
        }
    }
    /// <summary>
    /// currentModelReferences is null until a model loads and again after Clear, and
    /// MirrorLivatarBuilder checks it before use.
    /// </summary>
    public class LivatarBuilder : MonoBehaviour
    {
        [SerializeField]
        public AvatarShaderController shaderController;
        [SerializeField]
        private GameObject selfieCameraPrefab;
        [SerializeField]
        private Texture placeholderNullLogo;

        // Runtime Customization Data
        private LivatarCustomizationData currentCustomizationData = new LivatarCustomizationData();

        private GameObject currentHat;
        private GameObject currentModelRoot;

        [Inject] CustomizationManager customizationManager;
        public ModelReferences currentModelReferences { get; private set; }
        /// <summary>
        /// While this is false, UpdateModel reloads the model even when the ID is unchanged.
        /// </summary>
        private bool initialized;
        private GameObject selfieCameraObject;

        private void Awake()
        {
            if (!ConfigurationManager.BuildConfiguration.Multiplayer || !ConfigurationManager.BuildConfiguration.CustomizationEnabled)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns null when no model has loaded since the last Clear. After a failed model load,
        /// it returns the previous model's references.
        /// </summary>
        public ModelReferences Refresh(LivatarCustomizationData newData)
        {
            UpdateModel(newData);
            UpdateHat(newData);
            UpdateLogo(newData);
            UpdateColor(newData);
            shaderController.Apply();
            initialized = true;
            return currentModelReferences;
        }

        /// <summary>
        /// The first Clear resets the stored data and the initialized flag, so every part is
        /// rebuilt rather than skipped as unchanged. When no model loads, the builder is cleared
        /// again and the callback is not invoked.
        /// </summary>
        public void TakeSelfie(LivatarCustomizationData newData, System.Action<Texture> callback)
        {
            Clear();
            var modelReferences = Refresh(newData);
            if (modelReferences == null)
            {
                Clear();
                return;
            }
            // One camera is created on first use and reused afterwards. Clear moves it back under
            // this object, so destroying the model leaves it intact.
            selfieCameraObject = selfieCameraObject ?? GameObject.Instantiate(selfieCameraPrefab);
            selfieCameraObject.transform.parent = modelReferences.selfieCameraPin;
            selfieCameraObject.transform.localPosition = selfieCameraObject.transform.localEulerAngles = Vector3.zero;
            selfieCameraObject.transform.localScale = Vector3.one;
            
            // Parse Selfie Camera Script
            var selfieCamera = selfieCameraObject.GetComponent<SelfieCamera>();
            // The render happens during this call, so the model is in the picture before the next
            // Clear removes it.
            var selfie = selfieCamera.TakePicture();

            // Clear Current Livatar
            Clear();
            callback.Invoke(selfie);
        }

        /// <summary>
        /// Unlike Destroy, DestroyImmediate removes the hat and model within this call, so nothing
        /// from an earlier build remains when TakeSelfie builds and renders in the same frame. The
        /// selfie camera is reparented first because it may sit under the model's pin.
        /// </summary>
        void Clear()
        {
            currentCustomizationData = new LivatarCustomizationData();
            if(selfieCameraObject != null)
            {
                selfieCameraObject.transform.SetParent(transform);
            }

            if (currentHat != null)
            {
                GameObject.DestroyImmediate(currentHat);
            }
            
            if (currentModelRoot != null)
            {
                GameObject.DestroyImmediate(currentModelRoot);
            }
            currentModelReferences = null;

            initialized = false;
        }

        /// <summary>
        /// The new hat attaches to the current model's hat pin, so UpdateModel must run first;
        /// without a model, the hat stays unparented. The ID is stored even when loading fails, so
        /// the same ID is not retried on the next Refresh.
        /// </summary>
        private void UpdateHat(LivatarCustomizationData newData)
        {
            if (!currentCustomizationData.hat.ValueEquals(newData.hat))
            {
                if(currentHat != null)
                {
                    GameObject.Destroy(currentHat);
                }

                UnityEngine.Object loadedAsset;
                bool success = customizationManager.TryLoadAsset(newData.hat, out loadedAsset);
                if (success)
                {
                    var newHat = (GameObject)Instantiate(loadedAsset);
                    if (currentModelReferences != null)
                    {
                        newHat.transform.parent = currentModelReferences.hatPin;
                        newHat.transform.localPosition = newHat.transform.localEulerAngles = Vector3.zero;
                        newHat.transform.localScale = Vector3.one;
                    }
                    var renderers = newHat.transform.GetComponentsInChildren<Renderer>();
                    // Requires at least one Renderer in the hat, and only the first one found is
                    // used.
                    shaderController.UpdateHat(renderers[0]);
                    currentHat = newHat;
                }
                currentCustomizationData.hat = newData.hat;
            }
        }

        /// <summary>
        /// A failed load falls back to placeholderNullLogo, and the as cast yields null for an
        /// asset that is not a Texture2D. The ID is stored only if the shader controller does not
        /// throw, so after a logged exception the next Refresh tries again.
        /// </summary>
        private void UpdateLogo(LivatarCustomizationData newData)
        {
            if (!currentCustomizationData.logo.ValueEquals(newData.logo))
            {
                LivatarCustomizationID logoID =  newData.logo;
                UnityEngine.Object loadedAsset;
                bool success = customizationManager.TryLoadAsset(logoID, out loadedAsset);
                if (!success)
                {
                    loadedAsset = placeholderNullLogo;
                }

                try
                {
                    shaderController.UpdateLogo(loadedAsset as Texture2D);
                    currentCustomizationData.logo = newData.logo;
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>
        /// Runs on every Refresh without a change check and accepts any string ColorUtility parses,
        /// such as '#FF0000' or 'red'.
        /// </summary>
        private void UpdateColor(LivatarCustomizationData newData)
        {
            if (ColorUtility.TryParseHtmlString(newData.color, out Color color))
            {
                shaderController.UpdateColor(color);
            }
            else
            {
                Debug.LogError("Could not load color: " + newData.color);
                // Hacky Load In Default color
                shaderController.UpdateColor(new Color(46f / 255f, 204f / 255f, 113f / 255f));
            }
        }

        /// <summary>
        /// A failed load logs and returns before anything changes, keeping the previous model,
        /// references and stored ID. The model must contain an AssetBundleReferencer with a
        /// 'renderers' entry, since the first renderer is passed to the shader controller
        /// unconditionally; the other named entries are optional.
        /// </summary>
        private void UpdateModel(LivatarCustomizationData newData)
        {
            if (!initialized || !currentCustomizationData.model.ValueEquals(newData.model))
            {
                UnityEngine.Object loadedAsset;
                if (!customizationManager.TryLoadAsset(newData.model, out loadedAsset) || loadedAsset == null)
                {
                    Debug.LogError("Could not load model: " + newData.model);
                    return;
                }
                GameObject newModelRoot = (GameObject)Instantiate(loadedAsset);
                // The hat is detached first because destroying the old model would destroy its
                // children too. It is reattached to the new hat pin below.
                if (currentHat != null)
                {
                    currentHat.transform.parent = null;
                }

                if (currentModelRoot != null)
                {
                    GameObject.Destroy(currentModelRoot);
                }

                newModelRoot.transform.parent = this.transform;
                newModelRoot.transform.localPosition = newModelRoot.transform.localEulerAngles = Vector3.zero;
                newModelRoot.transform.localScale = Vector3.one;   

                var assetBundleReferencer = newModelRoot.GetComponentInChildren<AssetBundleReferencer>();
                ModelReferences modelReferences = new ModelReferences();

                // Replaces each material's shader with the runtime shader of the same name.
                // Because this uses sharedMaterial, the change affects every renderer that shares
                // the material.
                foreach (var r in newModelRoot.GetComponentsInChildren<Renderer>())
                {
                    r.sharedMaterial.shader = Shader.Find(r.sharedMaterial.shader.name);
                }

                UnityEngine.Object[] refs;
                if (assetBundleReferencer.TryGetReference("animator", out refs))
                {
                    var animatorObject = (GameObject)refs[0];
                    var animController = animatorObject.AddComponent<LivatarAnimationController>();
                    modelReferences.animationController = animController;
                    var animator = animatorObject.GetComponent<Animator>();
                    // Advances the animator by one second before the animation controller is
                    // initialised with it.
                    animator.Update(1f);
                    animController.Init(animator);
                }

                if (assetBundleReferencer.TryGetReference("hatPin", out refs))
                {
                    modelReferences.hatPin = ((GameObject)refs[0]).transform;
                    if (currentHat != null)
                    {
                        currentHat.transform.parent = modelReferences.hatPin;
                        currentHat.transform.localPosition = currentHat.transform.localEulerAngles = Vector3.zero;
                        currentHat.transform.localScale = Vector3.one;
                    }
                }

                if (assetBundleReferencer.TryGetReference("mouthPin", out refs))
                {
                    modelReferences.mouthPin = ((GameObject)refs[0]).transform;
                }

                if (assetBundleReferencer.TryGetReference("renderers", out refs))
                {
                    var renderers = new Renderer[refs.Length];
                    for (int i = 0; i < refs.Length; i++)
                    {
                        renderers[i] = ((GameObject)refs[i]).GetComponent<Renderer>();
                        renderers[i].sharedMaterial.shader = Shader.Find("TaldeVik/LivatarV3");
                    }

                    modelReferences.renderers = renderers;
                }

                if (assetBundleReferencer.TryGetReference("beam", out refs))
                {
                    modelReferences.beamRenderer = ((GameObject)refs[0]).GetComponent<Renderer>();
                }

                if (assetBundleReferencer.TryGetReference("glasses", out refs))
                {
                    modelReferences.glassesRenderer = ((GameObject)refs[0]).GetComponent<Renderer>();
                    modelReferences.glassesRenderer.sharedMaterial.shader = Shader.Find("TaldeVik/LivatarV3");
                }

                if (assetBundleReferencer.TryGetReference("selfieCamera", out refs))
                {
                    modelReferences.selfieCameraPin = ((GameObject)refs[0]).transform;
                }

                if (assetBundleReferencer.TryGetReference("haloPin", out refs))
                {
                    modelReferences.haloPin = ((GameObject)refs[0]).transform;
                }

                currentModelRoot = newModelRoot;
                shaderController.UpdateModel(modelReferences.renderers[0], modelReferences.glassesRenderer);

                currentModelReferences = modelReferences;
                initialized = true;
            }
            // This also runs when the model was unchanged; only a failed load skips it.
            currentCustomizationData.model = newData.model;
        }

        #region Zenject 
        public class Factory : Factory<LivatarBuilder>
        {
        }
        #endregion
    }
}
