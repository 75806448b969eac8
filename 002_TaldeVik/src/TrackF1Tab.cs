/*
 * Draws a live track map. It creates one POV button per configured pin and highlights the pin
 * whose ID matches the current POV. It shows the track name and lap counts, and moves one marker
 * per racing number to each valid live car position. Markers made after the game database has
 * loaded are tinted by team and get a hidden name tag. Hovering a marker flags its car, and a
 * per-frame coroutine stacks the flagged cars' tags above the first flagged marker. The maps are
 * created in Awake, before Start subscribes to live data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolveTor;
using TaldeVik.Core;

public class TrackF1Tab : TabBase {
    private const string LIVE_DATA_ADDRESS = "carPositionsMap";
    private const string LAPS_DATA_ADDRESS = "lapData";
    private const string GAME_DATA_ADDRESS = "game";

    /// <summary>
    /// povButtonPin is the parent the button is placed under. PovButtonUI is a property, so it is
    /// not serialized; InitializePOVPins sets it at runtime, and SetPOVEnabled relies on that.
    /// </summary>
    [Serializable]
    private class TablePOVParams {
        public Transform povButtonPin;
        public float zRotationDegrees;
        public string povID;
        public TablePOVButtonUI PovButtonUI { get; set; }
    }

    [Serializable]
    private class TablePOVData {
        public TablePOVParams[] tablePOVs;
        public GameObject tablePOVPrefab;
    }

    [Serializable]
    private class TrackData {
        public Text trackName;
        public Text currentLap;
        public Text maxLaps;
    }

    /// <summary>
    /// Both ends are inclusive: with min 0 and max 1000, the values 0 and 1000 are in bounds and
    /// 1001 is not.
    /// </summary>
    [Serializable]
    private class PositionRange {
        public int min;
        public int max;

        public bool InBounds(int val) {
            return min <= val && val <= max;
        }
    }

    [Serializable]
    private class CarPositionData {
        public RectTransform markerRoot;
        public GameObject markerPrefab;
        public PositionRange xRange;
        public PositionRange yRange;
    }

    [Serializable]
    private class NameTagData {
        public Transform root;
        public GameObject nameTagPrefab;
        /// <summary>
        /// yOffset is both the first tag's height and the step between tags. maxDisplayed caps how
        /// many tags are positioned in one frame.
        /// </summary>
        public float yOffset;
        public int maxDisplayed;
    }

    [SerializeField]
    private TablePOVData povPinData;
    [SerializeField]
    private TrackData trackData;
    [SerializeField]
    private CarPositionData carPositionData;
    [SerializeField]
    private NameTagData nameTagData;
    /// <summary>
    /// One marker per racing number, created on first sight and reused for every later position.
    /// </summary>
    private Dictionary<string, RectTransform> carMarkerMap;
    private Dictionary<string, GameObject> nameTagMap;
    /// <summary>
    /// Keys are the position objects captured when each name tag was created. A value is true while
    /// the crosshair hovers that car's marker. Entries appear only once a hover event fires.
    /// </summary>
    private Dictionary<F1CarPositionData, bool> displayedCars;
    private List<F1DriverTimingData> relativelySortedTimingData;
    private Vector3 zeroVector = Vector3.zero;
    /// <summary>
    /// Reused for tag placement. Only y is ever written, so x and z stay 0.
    /// </summary>
    private Vector3 tmpVector = Vector3.zero;
    private F1GameDatabase f1GameDatabase;
    private GameLiveDatabaseF1 f1LiveDatabase;

    /// <summary>
    /// The maps are created here so that they exist before any subscription made in Start can
    /// deliver data. The POV event hookup is undone in OnDestroy.
    /// </summary>
    private void Awake() {
        InitializePOVPins();

        carMarkerMap = new Dictionary<string, RectTransform>();
        displayedCars = new Dictionary<F1CarPositionData, bool>();
        nameTagMap = new Dictionary<string, GameObject>();
        POVManager.changedStadiumView += HandleChangePOV;
    }

    private void Start() {
        GameDataManager.instance.SubscribeLive(LIVE_DATA_ADDRESS, HandlePositionUpdate);
        GameDataManager.instance.SubscribeLive(LAPS_DATA_ADDRESS, HandleLapsDataChange);
        GameDataManager.instance.Subscribe(GAME_DATA_ADDRESS, HandleDatabaseLoaded);
        StartPersistentCoroutine(DrawNameTagsCoroutine());
    }

    private void OnDestroy() {
        GameDataManager.instance.UnsubscribeLive(LIVE_DATA_ADDRESS, HandlePositionUpdate);
        GameDataManager.instance.UnsubscribeLive(LAPS_DATA_ADDRESS, HandleLapsDataChange);
        GameDataManager.instance.Unsubscribe(GAME_DATA_ADDRESS, HandleDatabaseLoaded);
        POVManager.changedStadiumView -= HandleChangePOV;
    }

    /// <summary>
    /// Each pin gets a fresh button parented under it with zero local offset and rotation, turned
    /// by its configured degrees. Clicking the button asks POVManager to switch to that pin's POV.
    /// </summary>
    private void InitializePOVPins() {
        foreach (TablePOVParams povParams in povPinData.tablePOVs) {
            GameObject povPinObj = Instantiate(povPinData.tablePOVPrefab);
            povPinObj.transform.SetParent(povParams.povButtonPin);
            povPinObj.transform.localPosition = Vector3.zero;
            povPinObj.transform.localRotation = Quaternion.identity;

            TablePOVButtonUI povUI = povPinObj.GetComponent<TablePOVButtonUI>();
            povUI.SetRotation(povParams.zRotationDegrees);

            // The callback captures this pin's ID, so each button switches to its own POV.
            string povID = povParams.povID;
            povUI.vrButton.Init(()=>{
                POVManager.Instance.ChangePOV(povID, true, false, "PovIcon");
            });

            povParams.PovButtonUI = povUI;
        }
        
        // The first configured pin starts highlighted. An empty pin array skips this step.
        if (povPinData.tablePOVs.Length > 0) {
            SetPOVEnabled(povPinData.tablePOVs[0].povID);
        }
    }

    private void HandleChangePOV(GamePOV newPOV) {
        SetPOVEnabled(newPOV.ID);
    }

    /// <summary>
    /// Enables exactly the pins whose ID equals povID. An ID that matches no pin disables all of
    /// them.
    /// </summary>
    private void SetPOVEnabled(string povID) {
        foreach (TablePOVParams povParams in povPinData.tablePOVs) {
            povParams.PovButtonUI.SetPOVEnabled(povParams.povID == povID);
        }
    }

    private void HandleDatabaseLoaded(Database database) {
        f1GameDatabase = (F1GameDatabase)database;
        trackData.maxLaps.text = f1GameDatabase.game.maxLaps;
        trackData.trackName.text = f1GameDatabase.game.venueName;
    }

    private void HandleLapsDataChange(GameLiveDatabase database) {
        f1LiveDatabase = (GameLiveDatabaseF1)database;
        trackData.maxLaps.text = f1LiveDatabase.lapData.totalRaceLaps;
        trackData.currentLap.text = f1LiveDatabase.lapData.currentRaceLap;
    }

    /// <summary>
    /// Updates are ignored while the tab is inactive. Entries with an empty racing number, or with
    /// a position outside either configured range, are skipped. After processing, the live map is
    /// cleared, so the next update only holds new positions.
    /// </summary>
    private void HandlePositionUpdate(GameLiveDatabase liveDatabase) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        f1LiveDatabase = (GameLiveDatabaseF1)liveDatabase;
        foreach (F1CarPositions carPositions in f1LiveDatabase.carPositionsMap.GetAllElements()) {
            List<F1CarPositionData> positionList = carPositions.GetPositionList();
            foreach (F1CarPositionData carPos in positionList) {
                if (!string.IsNullOrEmpty(carPos.racingNumber) && IsPositionValid(carPos)) {
                    UpdateCarMarkers(carPos);
                }
            }
        }

        f1LiveDatabase.carPositionsMap.Clear();
    }

    private void UpdateCarMarkers(F1CarPositionData carPos) {
        RectTransform markerTransform = GetMarkerTransform(carPos);

        // Source axes are swapped on the map: source y drives map x, source x drives map y from
        // top to bottom. Each has its range min subtracted and is divided by its range width, so
        // with min 0, max 1000 and y 250 the marker lands a quarter across.
        float relativeYPos = (float)(carPos.y - carPositionData.yRange.min) / (carPositionData.yRange.max - carPositionData.yRange.min);
        float relativeXPos = (float)(carPos.x - carPositionData.xRange.min) / (carPositionData.xRange.max - carPositionData.xRange.min);

        // The validity check keeps both fractions within 0 to 1, so the marker stays inside
        // markerRoot's rect. Both ranges need max greater than min for the division above.
        float xPos = Mathf.Lerp(carPositionData.markerRoot.rect.xMin, carPositionData.markerRoot.rect.xMax, relativeYPos);
        float yPos = Mathf.Lerp(carPositionData.markerRoot.rect.yMax, carPositionData.markerRoot.rect.yMin, relativeXPos);
        markerTransform.localPosition = new Vector3(xPos, yPos, 0f);
    }

    /// <summary>
    /// Looks the marker up by racing number and creates and records it only on a miss. Creation,
    /// tinting and name tags therefore happen once per car.
    /// </summary>
    private RectTransform GetMarkerTransform(F1CarPositionData carPos) {
        string racingNumber = carPos.racingNumber;
        RectTransform markerTransform;
        if (!carMarkerMap.TryGetValue(racingNumber, out markerTransform)) {
            markerTransform = CreateMarker(carPos);
            carMarkerMap.Add(racingNumber, markerTransform);
        }

        return markerTransform;
    }

    /// <summary>
    /// The marker copies the map root's world rotation before it is parented. If the game database
    /// has not loaded, or has no driver with this racing number, the marker keeps its prefab colour
    /// and never gets a name tag.
    /// </summary>
    private RectTransform CreateMarker(F1CarPositionData carPos) {
        string racingNumber = carPos.racingNumber;
        GameObject markerObj = Instantiate(carPositionData.markerPrefab);
        RectTransform markerTransform = (RectTransform)markerObj.transform;

        markerTransform.rotation = carPositionData.markerRoot.rotation;
        markerTransform.SetParent(carPositionData.markerRoot);
        CarMarkerF1 carMarker = markerObj.GetComponent<CarMarkerF1>();

        F1DriverData driverData;
        if (f1GameDatabase != null && f1GameDatabase.game.driversTabData.driverData.TryGetElement(racingNumber, out driverData)) {
            string teamName = driverData.team;
            // The driver's team name must be a key in teamColorImages, or this lookup fails.
            carMarker.markerImage.color = f1GameDatabase.game.raceTabData.teamColorImages[teamName].color;
            
            CreateNameTag(carMarker, carPos, driverData);
        }

        return markerTransform;
    }

    /// <summary>
    /// The tag starts hidden under the shared tag root. The hover handlers only flip this car's
    /// flag in displayedCars, and the coroutine shows, hides and positions the tag from that flag.
    /// </summary>
    private void CreateNameTag(CarMarkerF1 carMarker, F1CarPositionData carPos, F1DriverData driverData) {
        GameObject nameTagObj = Instantiate(nameTagData.nameTagPrefab);
        RectTransform nameTagTransform = (RectTransform)nameTagObj.transform;

        //Setup transform
        nameTagTransform.SetParent(nameTagData.root);
        nameTagTransform.localPosition = Vector3.zero;
        nameTagTransform.localRotation = Quaternion.identity;
        nameTagTransform.localScale = Vector3.one;
        nameTagObj.SetActive(false);

        //Setup display
        URLImage nameTagImage = nameTagObj.GetComponent<URLImage>();
        nameTagImage.SetImage(driverData.nameTagURL);
        carMarker.crosshairListener.onHoverStart += (curAction) => {
            displayedCars[carPos] = true;
        };
        carMarker.crosshairListener.onHoverEnd += (curAction) => {
            displayedCars[carPos] = false;
        };

        nameTagMap.Add(carPos.racingNumber, nameTagObj);
    }

    /// <summary>
    /// Runs once per frame. For each flagged car with a tag, it sets the tag's visibility from the
    /// flag. The tag root moves onto the marker of the first active car found, and active tags
    /// stack upward from it. With yOffset 20 and maxDisplayed 3, tags sit at 20, 40 and 60, and
    /// then the loop stops. Entries after the break keep last frame's visibility.
    /// </summary>
    private IEnumerator DrawNameTagsCoroutine() {
        while (true) {
            float nextY = nameTagData.yOffset;
            int numDisplayed = 0;
            bool positionReset = false;

            foreach (F1CarPositionData carPos in displayedCars.Keys) {
                GameObject nameTagObj;
                if (nameTagMap.TryGetValue(carPos.racingNumber, out nameTagObj)) {
                    bool active = displayedCars[carPos];
                    nameTagObj.SetActive(active);

                    if (active) {
                        // The root is moved only once per frame, so all visible tags stack on one
                        // marker.
                        if (!positionReset) {
                            RectTransform markerTransform;
                            if (carMarkerMap.TryGetValue(carPos.racingNumber, out markerTransform)) {
                                nameTagData.root.SetParent(markerTransform);
                                nameTagData.root.localPosition = zeroVector;
                            }
                            positionReset = true;
                        }
                        
                        tmpVector.y = nextY;
                        nameTagObj.transform.localPosition = tmpVector;
                        nextY += nameTagData.yOffset;

                        if (++numDisplayed >= nameTagData.maxDisplayed) {
                            break;
                        }
                    }
                }
            }
            // Waits one frame before laying out the tags again.
            yield return null;
        }
    }

    /// <summary>
    /// Uses the inclusive bounds of both axes. Positions exactly on a range limit count as valid.
    /// </summary>
    private bool IsPositionValid(F1CarPositionData carPosition) {
        return carPositionData.xRange.InBounds(carPosition.x) && carPositionData.yRange.InBounds(carPosition.y);
    }
}
