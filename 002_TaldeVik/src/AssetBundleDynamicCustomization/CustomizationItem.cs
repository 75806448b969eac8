/*
 * Ties a scene object to a material whose shader is chosen by the item's customization type. Each
 * instance adds itself to the shared CustomizationManager list in Awake and removes itself in
 * OnDestroy, so the list tracks live objects. NeedToRefresh remembers the last URL it was asked
 * about.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundleDynamicCustomization
{
    public class CustomizationItem : MonoBehaviour
    {
        [SerializeField] private CustomizationItemType type;

        [SerializeField]
        public Animator Anim;

        [SerializeField] private MeshRenderer mesh;
        private string currentUrl;

        [HideInInspector] public Material Mat;

        /// <summary>
        /// Runs before Start, so Anim and mesh are filled in from this object or its children
        /// before Start reads mesh.
        /// </summary>
        private void Awake()
        {
            CustomizationManager.CustomizationItemList.Add(this);

            if (Anim == null)
            {
                Anim = GetComponent<Animator>();
            }

            if (mesh == null)
            {
                mesh = GetComponentInChildren<MeshRenderer>();
            }
        }

        private void OnDestroy()
        {
            CustomizationManager.CustomizationItemList.Remove(this);
        }

        void Start()
        {
            if (mesh != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so the
                // shader swap below leaves other objects untouched.
                Mat = mesh.material;

                switch (type)
                {
                    case CustomizationItemType.Model:
                        Mat.shader = Shader.Find("TaldeVik/LLCustomizationMesh");
                        break;
                    case CustomizationItemType.Overlay:
                        Mat.shader = Shader.Find("TaldeVik/LLCustomization");
                        break;
                    case CustomizationItemType.Uber:
                        Mat.shader = Shader.Find("TaldeVik/LLUberModels");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true and stores the URL only when it differs from the stored one. For example,
        /// calls with "a", "a", "b" return true, false, true.
        /// </summary>
        public bool NeedToRefresh(string url)
        {
            if (currentUrl != url)
            {
                currentUrl = url;
                return true;
            }

            return false;
        }
    }
}
