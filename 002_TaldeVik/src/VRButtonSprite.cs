/*
 * Shows a button's visual state, with priority locked > selected > down > up. Each state's game
 * objects are switched on or off, the transform eases toward that state's offset and scale, and an
 * animator bool is set. The setters only raise a dirty flag, and UpdateCoroutine calls Refresh at
 * most once per frame. When the object is inactive its coroutines do not run, so the setters call
 * Refresh straight away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(VRButton))]
public class VRButtonSprite : Coroutiner {
	[SerializeField]
	Animator animator;

	[System.Serializable]
	public class ButtonStateParams {
		public GameObject[] activatedObjects;
		public Vector3 offset;
		public bool sortToFront;
		public float scaleMultiplier = 1.0f;
	}
	[SerializeField]
	public ButtonStateParams upState;
	[SerializeField]
	public ButtonStateParams downState;
	[SerializeField]
	public ButtonStateParams selectedState;
	[SerializeField]
	public ButtonStateParams lockedState;

	bool needsToBeRefreshed;

	enum ButtonState{
		up = 0,
		down = 1,
		selected = 2,
		locked = 3
	};
	ButtonState currentState;
	public bool isDown{
		get;
		private set;
	}
	public void SetIsDown(bool isDown){
		if(this.isDown != isDown){
			needsToBeRefreshed = true;
		}
		this.isDown = isDown;
	}
	public bool isLocked{
		get;
		private set;
	}
	public void SetIsLocked(bool isLocked){
		if(this.isLocked != isLocked){
			needsToBeRefreshed = true;
		}
		this.isLocked = isLocked;
		if(gameObject.activeInHierarchy == false){
			Refresh();
		}
	}

	bool isSelected;
	public void SetIsSelected(bool isSelected){
		if(this.isSelected != isSelected){
			needsToBeRefreshed = true;
		}
		this.isSelected = isSelected;
		if(gameObject.activeInHierarchy == false){
			Refresh();
		}
	}

	[SerializeField]
	float lerpRate = Mathf.Infinity;
	int isDownHash;
	Vector3 baseScale;
	Vector3 basePosition;
	Vector3 goalScale;
	Vector3 goalPosition;

	void Start(){
		isDownHash = Animator.StringToHash(onDownAnimParam);
		needsToBeRefreshed = true;
		goalPosition = basePosition = transform.localPosition;
		goalScale = baseScale = transform.localScale;

		StartPersistentCoroutine(UpdateCoroutine());
	}

	void Refresh(){
		// Example: a locked button that is also selected and down shows the locked state.
		currentState = isLocked ? ButtonState.locked : isSelected ? ButtonState.selected : isDown ? ButtonState.down : ButtonState.up;

		// An object listed under several states stays active if any active state lists it,
		// whatever order the states are processed in.
		Dictionary<GameObject, bool> affectedObjects = new Dictionary<GameObject, bool>();

		SetStateActivation(selectedState, currentState == ButtonState.selected, affectedObjects);
		SetStateActivation(upState, currentState == ButtonState.up, affectedObjects);
		SetStateActivation(downState, currentState == ButtonState.down, affectedObjects);
		SetStateActivation(lockedState, currentState == ButtonState.locked, affectedObjects);

		foreach(var gameObject in affectedObjects.Keys) {
			gameObject.SetActive(affectedObjects[gameObject]);
		}

		if(animator != null) {
			foreach(var parameter in animator.parameters) {
				// The bool is only set when the animator has that parameter. Advancing the
				// animator 0.1 s makes the change show this frame.
				if(parameter.nameHash == isDownHash) {
					animator.SetBool(isDownHash, (currentState == ButtonState.down || currentState == ButtonState.selected));
					animator.Update(0.1f);
					break;
				}
			}
		}

		needsToBeRefreshed = false;
	}

	void SetStateActivation(ButtonStateParams stateParameters, bool isActive, Dictionary<GameObject, bool> affectedObjects) {
		foreach(var go in stateParameters.activatedObjects) {
			if(affectedObjects.ContainsKey(go)) {
				if(isActive && !affectedObjects[go]) {
					affectedObjects[go] = true;
				}
			} else {
				affectedObjects.Add(go, isActive);
			}
		}

		if(isActive) {
			// With offset (0, 5, 0) and scaleMultiplier 1.2 on a unit base scale, the goal is 5
			// units up at scale 1.2.
			goalPosition = basePosition + stateParameters.offset;
			goalScale = baseScale * (isActive ? stateParameters.scaleMultiplier : 1.0f);
		}

		if(gameObject.activeInHierarchy && isActive && stateParameters.sortToFront) {
			// Being last among siblings draws the button over them in a UI layout.
			transform.SetAsLastSibling();
		}
	}

	IEnumerator LerpTransformCoroutine() {
		while(true) {
			// Vector3.Lerp clamps t to 1, so the default infinite lerpRate snaps straight to the
			// goal.
			transform.localPosition = Vector3.Lerp(transform.localPosition, goalPosition, lerpRate * Time.deltaTime);
			transform.localScale = Vector3.Lerp(transform.localScale, goalScale, lerpRate * Time.deltaTime);

			yield return null;
		}
	}

	[SerializeField]
	string onDownAnimParam = "isDown";
	IEnumerator UpdateCoroutine() {
		// Waits one frame, then records the base position and scale again, after the position and
		// scale recorded in Start may have changed.
		yield return null;
		needsToBeRefreshed = true;
		goalPosition = basePosition = transform.localPosition;
		goalScale = baseScale = transform.localScale;
		StartPersistentCoroutine(LerpTransformCoroutine());

		while(true) {
			if(needsToBeRefreshed) {
				Refresh();
			}
			yield return null;
		}
	}

}
