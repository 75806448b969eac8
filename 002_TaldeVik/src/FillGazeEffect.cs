/*
 * Shows gaze progress as a fill sprite that is created on the first SetLerp call and then scaled
 * from startSize to endSize by the lerp value.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(VRButton))]
public class FillGazeEffect : VRButtonGazeEffectBase {

    [SerializeField]
    private Transform gaveEffectParentObject;
    
    [SerializeField]
    private string loadedGazeEffectName;
    
    [SerializeField]
    private bool useCustomColor;

    [SerializeField]
    private Color effectColor;

    private GameObject gazeIndicator;
    
    [SerializeField]
    private Vector3 startSize = new Vector3(0, 1, 1);

    [SerializeField]
    private Vector3 endSize = new Vector3(1, 1, 1); 
    
	public FillGazeEffect() {
	}

    public override void SetLerp(float lerp) {
	    // An empty name falls back to the built-in fill sprite prefab path.
	    if (string.IsNullOrEmpty(loadedGazeEffectName)) {
    		loadedGazeEffectName = "Prefabs/UI/Buttons/FillGazeSprite";
    	}
    
		if (gazeIndicator == null) {
			gazeIndicator = Instantiate(Resources.Load(loadedGazeEffectName, typeof(GameObject)), transform.position, transform.rotation) as GameObject;
		    // The parent falls back to this button's own transform when no effect parent is set.
		    gazeIndicator.transform.SetParent(gaveEffectParentObject != null ? gaveEffectParentObject : transform);

			RectTransform rectTransform = gazeIndicator.GetComponent<RectTransform>();
            // Zero offsets stretch the sprite over its parent, and a (0,0) pivot makes scaling
            // grow from the bottom-left corner, so the default x scale from 0 to 1 fills left to
            // right.
            rectTransform.offsetMin = new Vector2(0, 0);
		    rectTransform.offsetMax = new Vector2(0, 0);
		    rectTransform.pivot = new Vector2(0, 0);

			gazeIndicator.transform.localScale = startSize;

            if (useCustomColor)
            {
                gazeIndicator.GetComponent<Image>().color = effectColor;
            }
		}

        if (lerp == 0) {
            gazeIndicator.transform.localScale = startSize;
        } else {
		    // Example: lerp 0.5 with the default sizes gives a scale of (0.5, 1, 1).
		    gazeIndicator.transform.localScale = Vector3.Lerp(startSize, endSize, lerp);
        }
	}
}
