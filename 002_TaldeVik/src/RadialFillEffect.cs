/*
 * Shows gaze progress as a circular indicator that is created on the first SetLerp call and filled
 * by the lerp value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialFillEffect : VRButtonGazeEffectBase {

    [SerializeField]
    private bool useThinIndicator;

    private GameObject gazeIndicator;

    [SerializeField]
    private float dialScale = 1;

	public RadialFillEffect() {
	}

    public override void SetLerp(float lerp) {
		if (gazeIndicator == null) {
			gazeIndicator = Instantiate(Resources.Load("Prefabs/UI/Buttons/CircularGazeIndicator", typeof(GameObject)), transform.position, transform.rotation) as GameObject;
		    gazeIndicator.transform.SetParent(transform);

			RectTransform rectTransform = gazeIndicator.GetComponent<RectTransform>();
		    // A centred 70x70 dial, which is then sized by dialScale.
		    rectTransform.pivot = new Vector2(0.5f, 0.5f);
		    rectTransform.sizeDelta = new Vector2(70, 70);

			gazeIndicator.transform.localScale = Vector3.one * dialScale;
            
			Image gazeIndicatorImage = gazeIndicator.GetComponent<Image>();
			gazeIndicatorImage.color = Color.white;
			// Starts empty so nothing shows before the first fill value is applied.
			gazeIndicatorImage.fillAmount = 0;

			if (useThinIndicator) {
				gazeIndicatorImage.sprite = Resources.Load<Sprite>("Textures/GazeIndicator-Thin");
			}
		}
		
        // Image clamps fillAmount to the range 0 to 1; a lerp of 0.25 fills a quarter of the
        // indicator.
        gazeIndicator.GetComponent<Image>().fillAmount = lerp;
	}
}
