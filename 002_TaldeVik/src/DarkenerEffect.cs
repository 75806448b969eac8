/*
 * Darkens a scene by moving one alpha value between 0 (clear) and 1 (black) and applying it to
 * renderer material colors, canvas groups and, optionally, the global audio volume. Each instance
 * registers under its id in a static dictionary, which is how TryDarkenerFade finds it. Fade only
 * records the target direction and a callback. A coroutine started in Awake steps the alpha each
 * frame, clamps it at the limit and then fires the queued callbacks once. The same loop keeps an
 * optional spinner just in front of the main camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkenerEffect : Coroutiner
{
    public const string CameraID = "camera";

	[SerializeField]
	private string id;
	
	[SerializeField]
	private float fadingSpeed = 1.5f;

	[SerializeField]
	private bool fadeOutOnStart;

	[SerializeField]
	private Renderer[] darkenedRenderers;
	
	[SerializeField]
	private CanvasGroup[] darkenerCanvasGroups;

	[SerializeField]
	private bool fadeAudio;
	
	[SerializeField]
	private Transform loadingSpinner;
	
	private bool fadingToBlack;

	private bool isFading;
	
	private float currentAlpha = 1;

	/// <summary>
	/// Holds the queued completion callbacks. It is cleared before it is invoked, so a callback
	/// that calls Fade again queues into an empty list.
	/// </summary>
	private event Action fadeComplete;

    private static Dictionary<string, DarkenerEffect> instances = new Dictionary<string, DarkenerEffect>();

    public static void TryDarkenerFade(string id, bool fade, Action callback = null)
    {
        DarkenerEffect darkenerEffect;

        if (TryGetDarkener(id, out darkenerEffect))
        {
            darkenerEffect.Fade(fade, callback);
        }
        else
        {
            // If no instance is registered under the id, the callback still runs at once, so code
            // waiting for the fade to finish does not stall.
            Debug.LogWarning(string.Format("Darkener with ID {0} not found in scene {1}.", id, SceneManagerHelper.ActiveSceneName));

            if (callback != null)
                callback();
        }
    }

    public static bool TryGetDarkener(string id, out DarkenerEffect darkenerEffect)
    {
        return instances.TryGetValue(id, out darkenerEffect);
    }
    
    private void Awake()
    {
        // Dictionary.Add throws on a duplicate key, so each id must be unique among live
        // instances.
        instances.Add(id, this);

		SetAlpha(currentAlpha);

		fadingToBlack = !fadeOutOnStart;

		if (fadeOutOnStart)
        {
			Fade(false);
		}

		StartPersistentCoroutine(UpdateCoroutine());
	}
    
    private void OnDestroy()
    {
        instances.Remove(id);
    }

    private void OnEnable()
    {
	    FastFade();
    }

    private void OnDisable()
    {
	    FastFade();
    }
    
    /// <summary>
    /// Snaps alpha to the end of the current direction (black gives 1, clear gives 0). It leaves
    /// isFading and the queued callbacks untouched.
    /// </summary>
    private void FastFade()
    {
	    currentAlpha = fadingToBlack ? 1 : 0;
	    SetAlpha(currentAlpha);
    }

    //Callback is called either when we reach above or below fade limit.
    //If we are fading to black, it is called when we reach above 1;
    //If we are fading to clear, it is called when we reach below 0;
    public void Fade(bool fadeToBlack, Action callback = null)
    {
	    // Queued callbacks fire early only when the direction reverses. A call in the same
	    // direction adds its callback to those already waiting.
	    if (fadeComplete != null && fadingToBlack != fadeToBlack)
	    {
		    //Callbacks and fades to opposite values unsubscribe existing callbacks
		    Action tempCallback = fadeComplete;
		    fadeComplete = null; 
		    tempCallback();
	    }
	    
	    fadeComplete += callback;
        fadingToBlack = fadeToBlack;
        isFading = true;
    }
    
    private IEnumerator UpdateCoroutine()
    {
	    yield return null; //Wait for other objects to initialize
	    
        while(true)
        {
            AttachSpinnerToCamera();
            
            if (isFading)
            {
                // With the default speed of 1.5 and a realDeltaTime of 0.02, alpha moves 0.03 per
                // frame, so a full fade takes about 0.67 seconds.
                float alphaDelta = (fadingToBlack ? fadingSpeed : -fadingSpeed) * realDeltaTime;
                currentAlpha += alphaDelta;

                if ((fadingToBlack && currentAlpha >= 1) || (!fadingToBlack && currentAlpha <= 0))
                {
                    currentAlpha = fadingToBlack ? 1 : 0;
                    isFading = false;

                    if (fadeComplete != null)
                    {
	                    Action tempCallback = fadeComplete;
	                    fadeComplete = null; //Unsubscribe all observers
	                    tempCallback();
	                }
                }

                SetAlpha(currentAlpha);
            }

            yield return null;
        }
    }

    private void SetAlpha(float alpha)
    {
	    foreach (Renderer darkenedRenderer in darkenedRenderers)
	    {
		    // Color is a struct copy, so it has to be written back before the change shows.
		    Color darkenedRendererColor = darkenedRenderer.material.color;
		    darkenedRendererColor.a = alpha;
		    darkenedRenderer.material.color = darkenedRendererColor;
	    }
	    
	    foreach (CanvasGroup darkenerCanvasGroup in darkenerCanvasGroups)
	    {
		    darkenerCanvasGroup.alpha = alpha;
	    }

		if (fadeAudio)
			AudioListener.volume = 1 - alpha;
    }
    
    private void AttachSpinnerToCamera()
    {
		if (loadingSpinner == null)
			return;
		
    	loadingSpinner.position = Camera.main.transform.position;
    	loadingSpinner.rotation = Camera.main.transform.rotation;
    	// Translate works in the spinner's own space. After the camera's rotation is copied, this
    	// moves the spinner one unit along the camera's forward axis.
    	loadingSpinner.transform.Translate(new Vector3(0, 0, 1));
    }
}
