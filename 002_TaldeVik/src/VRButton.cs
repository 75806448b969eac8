/*
 * Turns gaze on a button into clicks. Awake finds or adds a HoverDetector and subscribes to its
 * click and hover events. A hover start records the time and, outside magic-window mode, starts
 * WaitForClickCoroutine, which fires the click callback after gazeTime seconds and drives the gaze
 * effect's progress. Locked or selected buttons ignore hover and click. A second coroutine mirrors
 * the hover flag onto the VRButtonSprite's down state. The static IsMagicWindow flag is shared by
 * every button and toggles each button's extra collider every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VRButton : Coroutiner {
	[SerializeField]
	bool useNetworking;
	[SerializeField]
	bool xRayCollider;

	[SerializeField]
	float gazeTime = 0.1f; // all time is represented in seconds
	const float FastLerpScale = 1.5f;
	[SerializeField]
	GameObject magicWindowExtraCollider;
	[SerializeField]
	bool repeatButton;
	[SerializeField]
	bool reselectableWhenSelected;
	[SerializeField]
	GameObject[] extraListeners = new GameObject[0];
	VRButtonGazeEffectBase gazeEffect;
	VRButtonAudioHandler audioHandler;
	float hoverStartTime;
	/// <summary>
	/// Read by both coroutines; WaitForClickCoroutine stops when it turns false.
	/// </summary>
	bool isHovering;
	/// <summary>
	/// Set after a click so the same hover cannot click twice; cleared on hover end and OnEnable.
	/// </summary>
	bool isTapped;
	System.Action onClickCallback;
	[SerializeField]
	MagicWindowActions magicWindowBehavior = MagicWindowActions.SingleClick;
	/// <summary>
	/// Milliseconds of the last hover, from HandleOnHoverEnd.
	/// </summary>
	float timeSpentOnZone;

    public MagicWindowActions MWBehavior
    {
        get { return magicWindowBehavior; }
    }

	public bool isLocked{
		get;
		private set;
	}
	public void SetIsLocked(bool isLocked){
		if(vrButtonSprite != null) {
			vrButtonSprite.SetIsLocked(isLocked);
		}
		this.isLocked = isLocked;
	}

	public bool isSelected{
		get;
		private set;
	}
	public void SetIsSelected(bool isSelected){
		if(vrButtonSprite != null) {
			vrButtonSprite.SetIsSelected(isSelected);
		}
		this.isSelected = isSelected;
	}

	public VRButtonSprite vrButtonSprite {
		get;
		private set;
	}

	public HoverDetector hoverDetector{
		get;
		private set;
	}

	public bool isInitialized{
		get;
		private set;
	}

	public static bool IsMagicWindow
	{
	    get;
	    set;
	}

	string menuNamePath;

	public void Awake() {
        hoverDetector = gameObject.GetComponent<HoverDetector>();
        if(hoverDetector == null) {
            hoverDetector = gameObject.AddComponent<HoverDetector>();
        }

        HoverDetector.HoverDetectorParams param = new HoverDetector.HoverDetectorParams();
        // The array holds the extra listeners, then the magic-window collider if there is one,
        // then this object last. With two extra listeners and a collider, count is 4: [e0, e1,
        // collider, self]. Without the collider it is 3: [e0, e1, self].
        var count = extraListeners.Length + 1;
        if (magicWindowExtraCollider != null)
        {
            count++;
        }
        var listeners = new GameObject[count];
        for (var i = 0; i < extraListeners.Length; i++)
        {
            listeners[i] = extraListeners[i];
        }
        if (magicWindowExtraCollider != null)
        {
            listeners[listeners.Length - 2] = magicWindowExtraCollider;
        }
	param.MWAction = magicWindowBehavior;
	listeners[listeners.Length - 1] = gameObject;
        param.listeners = listeners;
        param.useNetworking = useNetworking;
        param.xRayCollider = xRayCollider;

	    hoverDetector.Init(param);
	    hoverDetector.onClick += HandleOnClick;
	    hoverDetector.onHoverStart += HandleOnHoverStart;
	    hoverDetector.onHoverEnd += HandleOnHoverEnd;

		gazeEffect = GetComponent<VRButtonGazeEffectBase>();
		audioHandler = GetComponent<VRButtonAudioHandler>();

		vrButtonSprite = GetComponent<VRButtonSprite>();
		if(vrButtonSprite != null) {
			// The sprite coroutine only starts when a VRButtonSprite exists, because it calls the
			// sprite every frame.
			StartPersistentCoroutine(RefreshSpriteCoroutine());
		}

		RefreshMagicWindowCollider();

		isInitialized = true;
	}

	protected override void Update() {
	    base.Update();
		RefreshMagicWindowCollider();
		if(IsMagicWindow && MWBehavior == MagicWindowActions.AlwaysHover)
		{
		    // In magic-window mode with AlwaysHover, the button is forced to look hovered every
		    // frame. UpdateHovering undoes this when the mode is left.
		    isHovering = true;
		}
	}

	private void RefreshMagicWindowCollider()
	{
		if(magicWindowExtraCollider != null)
		{
			magicWindowExtraCollider.SetActive(IsMagicWindow);
		}
	}

	private void OnEnable() {
		// Resets to a fresh un-hovered, un-pressed state, so a button disabled in the middle of a
		// gaze does not come back still pressed.
		hoverStartTime = Time.realtimeSinceStartup;
		isHovering = false;
		isTapped = false;
		if(vrButtonSprite != null) {
			vrButtonSprite.SetIsDown(false);
		}

		RefreshMagicWindowCollider();
	}

	public void Init(System.Action onClickCallback){
		this.onClickCallback = onClickCallback;
	}

	public void ClearCallback() {
		onClickCallback = null;
	}

	void HandleOnClick() {
		if(!isSelected && !isLocked) {
			InvokeOnClick();
		}
	}

	void HandleOnHoverStart() {
		if(!isLocked && !isSelected) {
			if(audioHandler != null) {
				audioHandler.PlayHoverSound();
			}

			hoverStartTime = Time.realtimeSinceStartup;
			isHovering = true;

			// In magic-window mode clicks come only from the detector's onClick, so no gaze timer
			// runs.
			if(IsMagicWindow == false)
			{
				StartPersistentCoroutine(WaitForClickCoroutine());
			}
		}
	}

	void HandleOnHoverEnd() {
		isHovering = false;
		isTapped = false;
		timeSpentOnZone = (Time.realtimeSinceStartup - hoverStartTime) * 1000.0f;
	}

	public void InvokeOnClick() {
		// A button with a gazeTime of zero clicks silently.
		if(audioHandler != null && gazeTime > 0.0f) {
			audioHandler.PlayClickSound();
		}

		if(onClickCallback != null) {
			onClickCallback.Invoke();
		}
		isTapped = true;
	}

    public void UpdateHovering()
	{
		// Clears the forced hover from Update once magic-window mode is off.
		if(MWBehavior == MagicWindowActions.AlwaysHover && IsMagicWindow == false)
		{
			isHovering = false;
		}

		RefreshMagicWindowCollider();
	}

	public void SetMWCollider(GameObject colliderGO )
	{
		// Null is ignored, so the current collider stays.
		if(colliderGO != null)
		{
			magicWindowExtraCollider = colliderGO;
		}
	}


	/// <summary>
	/// Walks up the parents, prepending each name. A button under Canvas/Menu gives
	/// "/Canvas/Menu/Button".
	/// </summary>
	public static string GetGameObjectPath(GameObject obj) {
		string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }
		return path;
	}

	IEnumerator WaitForClickCoroutine() {
		while(true) {
			// Elapsed time since the hover started or the last repeat.
			var currentGazeTime = Time.realtimeSinceStartup - hoverStartTime;
			if(currentGazeTime > gazeTime && isTapped == false) {
				InvokeOnClick();
				if(gazeEffect != null) {
					gazeEffect.SetLerp(0.0f);
				}
				// For a repeat button the timer restarts and a new coroutine takes over, so
				// holding the gaze clicks every gazeTime seconds.
				if(repeatButton) {
					hoverStartTime = Time.realtimeSinceStartup;
					isHovering = true;
					isTapped = false;
					// Repeat the script
					StartPersistentCoroutine(WaitForClickCoroutine());
				}
				yield break;
			}

			// With gazeTime 0.1, after 0.05 s the lerp is 0.5.
			var lerp = currentGazeTime / gazeTime;

			if(gazeEffect != null) {
				if(isTapped == false) {
					gazeEffect.SetLerp(lerp);
				} else {
					// After a tap, the effect replays 1.5 times faster and resets once it passes
					// 1. At 0.08 s: 0.08 / 0.1 * 1.5 = 1.2, so it resets to 0.
					var fastLerp = currentGazeTime / gazeTime * FastLerpScale;
					gazeEffect.SetLerp(fastLerp);
					if(fastLerp > 1.0f) {
						gazeEffect.SetLerp(0.0f);
					}
				}
			}

			if(isHovering) {
				yield return null;
			} else {
                if(gazeEffect != null) {
                    gazeEffect.SetLerp(0.0f);
                }

                yield break;
			}

            // Checked after the frame yield, so a lock or selection made during the wait ends the
            // gaze unless reselectableWhenSelected is set.
            if(isLocked || isSelected) {
                if(!reselectableWhenSelected) {
                    if(gazeEffect != null) {
                        gazeEffect.SetLerp(0.0f);
                    }

                    yield break;
                }
            }
		}
	}

	IEnumerator RefreshSpriteCoroutine() {
		bool wasHovering = false;
		while(true) {
			// wasHovering is frozen while locked or selected. When the button is released, any
			// hover change made meanwhile is still pushed to the sprite.
			if (!isLocked && (!isSelected || reselectableWhenSelected))
            {
                if (isHovering != wasHovering)
                {
                    vrButtonSprite.SetIsDown(isHovering);
                }
                wasHovering = isHovering;
            }

			yield return null;
		}
	}
}
