/*
 * Drives an avatar's shader materials on the model, glasses and hat renderers. Callers supply the
 * renderers, logo and colour through the Update methods and then call Apply. SetVoiceLevel maps a
 * voice level to pattern values each time it is called. Update randomly starts a wire sweep at
 * most once every 10 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using TaldeVik.Configuration;
using UnityEngine;

namespace TaldeVik.Multiplayer.Customization
{
    public class AvatarShaderController : MonoBehaviour
    {
        /// <summary>
        /// The model material's _WireOpacity captured in UpdateModel, which each sweep restores
        /// before animating.
        /// </summary>
        private float originalWireOpacity;
        private float lastWireFlash;
        private float voiceEffect;
        /// <summary>
        /// Pattern value from the previous SetVoiceLevel call, kept so the value can fade out
        /// during silence.
        /// </summary>
        private float patternEffect;

        /// <summary>
        /// Latches to true once all three renderers are assigned, after which CorrectShader returns
        /// immediately.
        /// </summary>
        private bool hasCorrectedShader;
        
        private Renderer modelRenderer, glassesRenderer, hatRenderer;
        private Texture2D logo;
        private Color avatarColor;
        
        private void Update()
        {
            RandomWireFlash();
            CorrectShader();
        }

        private void CorrectShader()
        {
            if (hasCorrectedShader) return;

            if (modelRenderer != null && glassesRenderer != null && hatRenderer != null)
            {
                hasCorrectedShader = true;
            }
        }

        /// <summary>
        /// Sets both renderers together; later calls use glassesRenderer whenever modelRenderer is
        /// set, without checking glassesRenderer on its own.
        /// </summary>
        public void UpdateModel(Renderer model, Renderer glasses)
        {
            modelRenderer = model;
            glassesRenderer = glasses;

            originalWireOpacity = modelRenderer.material.GetFloat("_WireOpacity");
        }

        public void UpdateHat(Renderer hat)
        {
            hatRenderer = hat;
        }

        public void UpdateLogo(Texture2D logo)
        {
            this.logo = logo;
        }

        public void UpdateColor(Color avatarColor)
        {
            // Halves the RGB channels and forces full alpha; for example, (1, 0.6, 0.2) becomes
            // (0.5, 0.3, 0.1, 1).
            this.avatarColor = new Color(avatarColor.r * 0.5f, avatarColor.g * 0.5f, avatarColor.b * 0.5f, 1f);
        }
        
        public void Apply()
        {
            if (hatRenderer != null)
            {
                hatRenderer.material.SetTexture("_Logo", logo);
                // The hat's shader is switched by looking it up by name.
                hatRenderer.sharedMaterial.shader = Shader.Find("TaldeVik/LivatarV3");
                hatRenderer.material.SetColor("_Color", avatarColor);
            }

            if (modelRenderer != null)
            {
                modelRenderer.material.SetTexture("_Logo", logo);
                glassesRenderer.material.SetTexture("_Logo", logo);
                modelRenderer.material.SetColor("_Color", avatarColor);
                glassesRenderer.material.SetColor("_Color", avatarColor);
            }
        }

        public void SetVoiceLevel(float voiceValue)
        {
            // Maps levels 1 to 3 onto a mask value of 0.82 to 0.89, clamped. For example, level 2
            // gives 0.855, and any level at or below 1 gives 0.82.
            voiceEffect = Mathf.Lerp(0.82f, 0.89f, Mathf.InverseLerp(1f, 3f, voiceValue));
            float effect = patternEffect;
            if (voiceValue >= 0.01f)
            {
                // Levels of 0.01 or more set the pattern directly, scaled from 0 to 0.8 and
                // clamped at level 1. For example, 0.5 gives 0.4, and 2 gives 0.8.
                effect = Mathf.Lerp(0f, 0.8f, Mathf.InverseLerp(0f, 1f, voiceValue));
            }
            else if (effect > 0f)
            {
                // During silence, the previous value fades by 0.001 per call instead of dropping
                // to zero.
                effect -= 0.001f;
            }
            patternEffect = effect;

            if (modelRenderer != null)
            {
                modelRenderer.material.SetFloat("_PatternLight", effect);
                modelRenderer.material.SetFloat("_PatternOpacity", effect);
                modelRenderer.material.SetFloat("_PatternMaskValue", voiceEffect);
                
                glassesRenderer.material.SetFloat("_PatternLight", effect);
                glassesRenderer.material.SetFloat("_PatternOpacity", effect);
                glassesRenderer.material.SetFloat("_PatternMaskValue", voiceEffect);
            }

            if (hatRenderer != null)
            {
                hatRenderer.material.SetFloat("_PatternLight", effect);
                hatRenderer.material.SetFloat("_PatternOpacity", effect);
                hatRenderer.material.SetFloat("_PatternMaskValue", voiceEffect);
            }
        }

        void RandomWireFlash()
        {
            // Once 10 seconds have passed since the last sweep, each frame has a one-in-two chance
            // to start one. The field starts at zero, so the first sweep can happen from 10
            // seconds of play time.
            if (Time.time >= (lastWireFlash + 10f) && Random.Range(0, 2) == 0) {
                lastWireFlash = Time.time;
                // Sweeps started here never chain, because doubleSwipe is false.
                StartCoroutine(Swipe(false));
            }
        }

        IEnumerator Swipe(bool doubleSwipe)
        {
            // The mask counts from 1 down by 0.0025 per frame, so one sweep lasts about 400
            // frames.
            float counter = 1f;

            if (modelRenderer != null)
            {
                modelRenderer.material.SetFloat("_WireOpacity", originalWireOpacity);
                glassesRenderer.material.SetFloat("_WireOpacity", originalWireOpacity);
            }
            
            if (hatRenderer != null)
            {
                hatRenderer.material.SetFloat("_WireOpacity", originalWireOpacity);
            }

            while (counter > 0f)
            {
                if (modelRenderer != null)
                {
                    modelRenderer.material.SetFloat("_WireMaskValue", counter);
                    glassesRenderer.material.SetFloat("_WireMaskValue", counter);
                }

                if (hatRenderer != null)
                {
                    hatRenderer.material.SetFloat("_WireMaskValue", counter);
                }
                counter -= 0.0025f;

                yield return null;
            }

            if (doubleSwipe)
            {
                // A chained sweep continues the chain with a one-in-five chance each time.
                StartCoroutine(Swipe(Random.Range(0, 5) == 0));
            }

            yield return null;
        }
    }
}
