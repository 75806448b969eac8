/*
 * Holds the UI references for one live standings row, which RaceF1Tab fills on each timings
 * update.
 */
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;

public class RaceF1TabElement : ScrollerListElementBase {
    public Text positionText;
    public URLImage teamColor;
    public Text nameText;
    public Text countryText;
    public Text teamText;
    public Text timeText;
    public Text pitText;
    public GameObject darkBackground;
}
