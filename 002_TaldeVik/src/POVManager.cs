/*
 * Runs the stadium's points of view (POVs): it plays each POV's video on a screen mesh, places
 * pins that switch between POVs, shows which networked players sit in which POV, and logs POV
 * analytics. Start subscribes to the "povs" data; the first database load subscribes to the POV
 * channels, starts the placeholder-frame downloads and switches to the first POV. ChangePOV clears
 * the pins and optionally fades to black, then ChangePOVFadeCallback sets currentPOV and runs
 * PlayVideoCoroutine. Its callbacks seek and fade the video in, position the screen and rebuild
 * the pins. currentPOV, povInstances and playerLocations are shared by the pin, icon and video
 * code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using SolveTor;
using Photon;
using ExitGames.Client.Photon;

public class POVManager : Coroutiner
{
    #region Constants
    public const float minPinDistance = 25f;
    public const float maxPinDistance = 65f;
    /// <summary>
    /// used to perform calculations where a value should seem zero, but mathematically will fail 
    /// if set exactly to zero, for example div by zero. 
    /// </summary>
    const float NearZero = 0.0000001f;
    #endregion
    #region Editor Accessed Variables
    /// <summary>
    /// Entries are matched by meshType; when two entries share a type, GetMesh and
    /// GetAndUpdateScreenObjects both end up using the later one.
    /// </summary>
    [SerializeField]
    List<ScreenData> screenDataList;
    
    /// <summary>
    /// Compared against TouchLook's last touch and head-track delta angles in
    /// CameraMovedWithinTimeThreshold.
    /// </summary>
    [SerializeField]
    float angleThresholdForHovering = 5f;     
    /// <summary>
    /// Seconds after the last large camera turn during which CameraMovedWithinTimeThreshold still
    /// reports movement.
    /// </summary>
    [SerializeField]
    float povDeactivateTimerAfterMove = 1f;

    [SerializeField]
    DarkenerEffect cameraDarkener;

    [SerializeField]
    GameObject povButtonPrefab;

    [SerializeField]
    GameObject povSchematicButtonPrefab;

    [SerializeField]
    MoviePlayer stadiumMoviePlayer;
    
    [SerializeField]
    public Transform screenTransform;
    
    [SerializeField]
    Transform cameraRoot;
    
    [SerializeField]
    Material pipeMaterial;

    [SerializeField]
    GameObject pipeEndIcon;

    [SerializeField]
    GameObject debugCalibrators;

    [SerializeField]
    GameObject perfHUD;

    [SerializeField]
    TaldeVik.Crosshair.Crosshair playerCrosshair;

    [SerializeField]
    TouchLook touchLookController;

    /// <summary>
    /// One inspector entry per screen shape: the object that shows the video for that mesh type and
    /// the darkener that fades it.
    /// </summary>
    [Serializable]
    struct ScreenData
    {
        public GamePOVScreen.MeshType meshType;
        public GameObject targetObject;
        public DarkenerEffect fader;
    }
    #endregion

    #region Private Variables
    float lastCameraAngleMovedTime;
    /// <summary>
    /// Playback position saved from the outgoing video so the next video can seek to it; zero means
    /// there is nothing to restore.
    /// </summary>
    long lastPovPosition;
    SolveTor.GameDatabase database;
    /// <summary>
    /// Undistorted UVs and triangles from the first reshape, so later reshapes start from the
    /// original mesh rather than from an already remapped one.
    /// </summary>
    Vector2[] baseUVs;
    int[] baseTriangles;

    /// <summary>
    /// Maps a POV ID to the players whose stadium-view property names that POV; rebuilt in full by
    /// RefreshPlayerLocations.
    /// </summary>
    Dictionary<string, List<PhotonPlayer>> playerLocations = new Dictionary<string, List<PhotonPlayer>>();
    /// <summary>
    /// Pin buttons for the current POV, keyed by the POV each one leads to; emptied by ClearPOVPins
    /// on every POV change.
    /// </summary>
    Dictionary<string, POVButtonUI> povInstances = new Dictionary<string, POVButtonUI>();
    /// <summary>
    /// Placeholder image requests keyed by POV ID, kept even when they fail; PlayVideoCoroutine
    /// checks the error before using one.
    /// </summary>
    Dictionary<string, WWW> povInitialFrames = new Dictionary<string, WWW>();
    List<POVButtonUI> pinnedPOVButtons = new List<POVButtonUI>();

    /// <summary>
    /// realtimeSinceStartup at the last POV switch, used to time how long the viewer stayed in a
    /// POV.
    /// </summary>
    float timeOnLastPOVChange;
    /// <summary>
    /// Set by the suite-loaded event; PlayVideoCoroutine holds video playback until it is true.
    /// </summary>
    bool suiteLoaded;

    [SerializeField]
    private CrowdSoundController crowdSoundController;
    #endregion

    #region Public Properties
    public static POVManager Instance { get; private set; }
    public Transform CameraRoot { get { return cameraRoot; } }
    public GamePOV currentPOV { get; private set; }
    public Dictionary<string, POVButtonUI> PovInstances { get { return povInstances;  } }
    #endregion
    /// <summary>
    /// Guards HandleDatabaseLoaded so that only the first "povs" update sets things up and starts
    /// playback.
    /// </summary>
    bool dbNeedToBeInitialized = true;
    bool useSchematic = false;

    public static event Action<GamePOV> changedStadiumView;

    #region Unity Callbacks
    void Awake()
    {
        // Other classes reach the manager through Instance; OnDestroy sets it back to null.
        Instance = this;

        //activate debug calibrators in calibration mode
        debugCalibrators.SetActive( DebugCommandManager.Instance.debugCommands.calibrationMode );
        perfHUD.SetActive( DebugCommandManager.Instance.debugCommands.displayPerfMetrics );
    }

    /// <summary>
    /// Runs after every Awake. It starts with no POV, so the first ChangePOV logs the entry as
    /// coming from "MainMenu". It also starts the per-frame pin coroutine that keeps running for
    /// the life of the object.
    /// </summary>
    void Start()
    {
        currentPOV = null;
        SuiteManager.suiteLoaded += HandleSuiteLoaded;
        RefreshPlayerLocations();

        GameDataManager.instance.Subscribe("povs", HandleDatabaseLoaded);
        StartPersistentCoroutine(UpdatePOVPinBehavior());
    }

    /// <summary>
    /// Removes the handlers added in Start, so the data and suite events no longer reach a
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        GameDataManager.instance.Unsubscribe("povs", HandleDatabaseLoaded);
        SuiteManager.suiteLoaded -= HandleSuiteLoaded;
        Instance = null;
    }
    #endregion

    #region PubNub
    /// <summary>
    /// Each POV has its own PubNub channel, and all of them are subscribed at once, not only the
    /// channel of the current POV.
    /// </summary>
    void SubscribeToPOVChannels(SolveTor.GameDatabase database)
    {
        foreach (var pov in database.povs.GetAllElements())
        {
            PubNubManager.Instance.Subscribe(pov.subscribeChannel);
        }
    }

    void HandleSuiteLoaded(POVStadiumView[] views)
    {
        suiteLoaded = true;
    }

    /// <summary>
    /// The cast assumes the "povs" data is a SolveTor.GameDatabase. The schematic flag is read from
    /// the main-menu entry keyed by this game's id. The first POV then starts without a fade and
    /// with firstPlaying set, so no earlier video is ended or has its position saved. The flag is
    /// cleared last, so any later update is ignored.
    /// </summary>
    void HandleDatabaseLoaded(Database newDatabase)
    {
        if(dbNeedToBeInitialized)
        {
            database = (SolveTor.GameDatabase)newDatabase;
            MainMenuDatabase mainMenuDatabase = (MainMenuDatabase)MainMenuDataManager.instance.database;
            this.useSchematic = mainMenuDatabase.mainMenuGames[database.baseGameData.id].useSchematics;
            SubscribeToPOVChannels(database);
            StartCoroutine(DownloadPOVFrames());
            ChangePOV(database.povs[0].ID, false, true);
            dbNeedToBeInitialized = false;
        }
    }
    #endregion


    public MoviePlayer GetStadiumMoviePlayer()
    {
        return stadiumMoviePlayer;
    }

    /// <summary>
    /// Returns the live list stored in playerLocations, so the caller sees later refreshes; a POV
    /// with no players gets a new empty list each call.
    /// </summary>
    public List<PhotonPlayer> GetPlayersInPOV(string povID)
    {
        if (playerLocations.ContainsKey(povID))
        {
            return playerLocations[povID];
        }

        return new List<PhotonPlayer>();
    }

    IEnumerator DownloadPOVFrames()
    {
        float timeout = 6f; // currently envisioned as an absolute value (i.e. wait at most 6 seconds from when we start the time per POV we have to wait for a POV to load placeholder images for main menu)
        bool firstAttempt = true;
        var listOfPOVs = database.povs.GetAllElements();
        foreach(GamePOV pov in listOfPOVs)
        {
            string uri = string.Empty;            
            if (!string.IsNullOrEmpty(pov.placeholderImageURL))
            {
                if (PathUtils.IsPathUrl(pov.placeholderImageURL))
                    uri = pov.placeholderImageURL;
                else
                    uri = "file://" + DataManager.ConvertContentPathToAbsolute(pov.placeholderImageURL);

            }

            WWW www = new WWW(uri);
            // For the first POV only, the loop spins without yielding until the request is done or
            // 6 seconds of real time have passed; after that it waits one frame at a time. Later
            // POVs always wait frame by frame.
            if(firstAttempt)
            {
                firstAttempt = false;
                float startTime = Time.realtimeSinceStartup;
                while(!(www.isDone))
                {
                    //wait
                    float currTime = Time.realtimeSinceStartup;
                    // once the timeout is surpassed, stop blocking and wait for the first pov image frame by frame
                    if (currTime - startTime > timeout)
                    {
                        while (!www.isDone)
                        {
                            yield return null; // just another frame
                        }                       
                    }
                }
            }
            else
            {
                while (!www.isDone) 
                {
                    yield return null; // wait a frame and check again
                }
            }
            
            this.povInitialFrames.Add(pov.ID, www);
        }
    }

    /// <summary>
    /// Activates every entry whose meshType matches and deactivates every other entry. It returns
    /// the last match, or null after logging an error, which PlayVideoCoroutine then passes to
    /// PlayVideo.
    /// </summary>
    GameObject GetAndUpdateScreenObjects(GamePOVScreen.MeshType meshType)
    {
        GameObject selectedObject = null;
        foreach (ScreenData data in screenDataList)
        {
            if (meshType == data.meshType)
            {
                selectedObject = data.targetObject;
                selectedObject.SetActive(true);
            }
            else
            {
                data.targetObject.SetActive(false);
            }
        }

        if (selectedObject == null)
        {
            Debug.LogError("No Target Object for MeshType: " + meshType);
        }

        return selectedObject;
    }

    /// <summary>
    /// Replay POVs leave the screen where it is. Otherwise the screen is placed at an offset from
    /// the camera root, and only hemisphere screens have their mesh reshaped.
    /// </summary>
    void ConfigureScreen(SolveTor.GamePOV gamePOV)
    {
        if(!gamePOV.isReplays)
        {
            screenTransform.position = cameraRoot.position + (Vector3)gamePOV.screen.position;
            screenTransform.rotation = Quaternion.Euler((Vector3)gamePOV.screen.rotation);
            screenTransform.localScale = (Vector3)gamePOV.screen.scale;
            if (gamePOV.screen.meshType == GamePOVScreen.MeshType.HemiSphere)
            {
                ReshapeMesh(gamePOV.screen);
            }
        }
    }

    /// <summary>
    /// Remaps the cached base UVs with either the pano or the fisheye transform. It keeps a
    /// triangle only when all three of its remapped UVs fall inside [0,1] on both axes, so parts of
    /// the image that map outside the texture are dropped instead of stretched. The mesh then gets
    /// the new UVs and the trimmed index list.
    /// </summary>
    void ReshapeMesh(GamePOVScreen screenData)
    {
        Mesh mesh = GetMesh(screenData.meshType);
        if(baseUVs == null)
        {
            baseUVs = (Vector2[])mesh.uv.Clone();
        }
        if (baseTriangles == null)
        {
            baseTriangles = (int[])mesh.triangles.Clone();
        }

        Vector2[] distortedUVs = (Vector2[])baseUVs.Clone();
        List<int> newTriangles = new List<int>();

       
        //test for anti-fisheye
        if(screenData.shaderType == GamePOVScreen.ShaderType.Pano)
            RemapUVsPano(distortedUVs, screenData.shaderParams);
        else
            RemapUVsFisheye(distortedUVs, screenData.shaderParams);

        System.Func<Vector2, bool> UvInBounds = delegate (Vector2 uv) {
            return 0 <= uv.x && uv.x <= 1 && 0 <= uv.y && uv.y <= 1;
        };

        // baseTriangles holds three vertex indices per triangle, so the index advances by three on
        // each pass.
        for (int i = 0; i < baseTriangles.Length;)
        {
            int index0 = baseTriangles[i++];
            int index1 = baseTriangles[i++];
            int index2 = baseTriangles[i++];                        
            if(UvInBounds(distortedUVs[index0]) && 
                UvInBounds(distortedUVs[index1]) && 
                UvInBounds(distortedUVs[index2]))
            {
                newTriangles.Add(index0);
                newTriangles.Add(index1);
                newTriangles.Add(index2);
            }
        }

        mesh.uv = distortedUVs;
        mesh.triangles = newTriangles.ToArray();
        
    }

    /// <summary>
    /// Reads the mesh through MeshFilter.mesh, so the edits in ReshapeMesh go to the renderer's own
    /// mesh instance. It returns null when no entry has the type.
    /// </summary>
    Mesh GetMesh(GamePOVScreen.MeshType meshType)
    {
        Mesh mesh = null;                                
        foreach (ScreenData data in screenDataList)
        {
            if (data.meshType == meshType)
            {
                mesh = data.targetObject.GetComponent<MeshFilter>().mesh;
            }
        }
        return mesh;
    }

    /// <summary>
    /// Linearly maps x from [pano.z, pano.w] and y from [1 - pano.y, 1 - pano.x] onto [0,1]. For
    /// example, pano.z = 0.25 and pano.w = 0.75 send x = 0.5 to 0.5 and x = 0.2 to -0.1, and a UV
    /// outside [0,1] later drops its triangle.
    /// </summary>
    void RemapUVsPano(Vector2[] uvs, ScreenShaderParams shaderParams)
    {
        for(int i = 0; i < uvs.Length; ++i)
        {
            var uv = uvs[i];            
            System.Func<float, float, float, float> RemapX = delegate (float value, float min, float max) {
                return (value - min) / (max - min);
            };

            uv.x = RemapX(uv.x, shaderParams.pano.z, shaderParams.pano.w);
            uv.y = RemapX(uv.y, (1f - shaderParams.pano.y), (1f - shaderParams.pano.x));
            
            uvs[i] = uv;
        }
    }

    /// <summary>
    /// Reproduces the fragment shader's zoom and barrel correction per vertex. With barrelPower 0.5
    /// and zoomUV 1 every step is an identity. With zoomUV 2 and no barrel, u = 0.75 goes to 0.5,
    /// then 0.25, then 0.625, then 0.25 again, then 0.125, and ends at 0.5625. The zoom is
    /// therefore applied twice, and the 0.25 offset from the centre shrinks to 0.0625.
    /// </summary>
    void RemapUVsFisheye(Vector2[] uvs, ScreenShaderParams shaderParams)
    {       
        for(int i = 0; i < uvs.Length; ++i)
        {
            var uv = uvs[i];            
            // Flips v and maps [0,1] to [-1,1]. For example, (0.25, 0.25) becomes (-0.5, 0.5).
            System.Func<Vector2, Vector2> EquirectangularToOglScreen = delegate (Vector2 coord) {
                coord.y = 1 - coord.y;

                coord.x = coord.x * 2 - 1;
                coord.y = coord.y * 2 - 1;
                return coord;
            };
            // Inverse of EquirectangularToOglScreen: it maps [-1,1] back to [0,1] and flips v
            // back.
            System.Func<Vector2, Vector2> OglScreenToEquirectangular = delegate (Vector2 coord) {                                
                coord.x = (coord.x + 1f) / 2f;
                coord.y = (coord.y + 1f) / 2f;

                coord.y = 1 - coord.y;
                return coord;
            };
                        
            
            // Works in [0,1] space around the centre (0.5, 0.5), where maxRadius is the corner
            // distance, about 0.7071. frac is zero when barrelPower is 0.5, so the point passes
            // through unchanged. Otherwise the radius is rescaled with tan (frac > 0) or atan
            // (frac < 0) and divided by the same function at theta2. That keeps radius theta2
            // fixed: the corner for tan, the edge midpoint 0.5 for atan.
            System.Func<Vector2, Vector2> RadialDistortion = delegate (Vector2 coord) {
                Vector2 uvNormalized = new Vector2((coord.x + 1f) / 2f, (coord.y + 1f) / 2f);                
                Vector2 center = new Vector2(0.5f, 0.5f);
                float maxRadius = center.magnitude;
                Vector2 dir = (uvNormalized - center);
                float r = dir.magnitude;

                float frac = 2 * Mathf.PI / (2 * maxRadius) * (shaderParams.barrelPower - 0.5f);
                float theta2;
                if(frac>0)
                    theta2 = maxRadius;
                else
                    theta2 = center.y;

                Vector3 equirectangularUV;
                // test to see if we're applying a barrel
                if (frac == 0)
                    equirectangularUV = uvNormalized;
                else
                {
                    float fracTimesAntiFish = frac * shaderParams.antiFisheyeMult;
                    if (frac > 0)
                    {
                        float denomEquirectangularUV = Mathf.Tan(theta2 * fracTimesAntiFish);
                        // tan or atan at theta2 can be exactly zero, for example when
                        // antiFisheyeMult is 0; NearZero stands in for it to avoid division by
                        // zero.
                        if(denomEquirectangularUV == 0)
                        {
                            denomEquirectangularUV = NearZero;
                        }
                        // At the exact centre dir is the zero vector and Unity's normalized
                        // returns zero, so the point stays at the centre.
                        equirectangularUV = center + dir.normalized * Mathf.Tan(r * fracTimesAntiFish) * theta2 / denomEquirectangularUV;
                    }
                    else
                    {
                        float denomEquirectangularUV = Mathf.Atan(theta2 * -fracTimesAntiFish);
                        if(denomEquirectangularUV == 0)
                        {
                            denomEquirectangularUV = NearZero;
                        }
                        equirectangularUV = center + dir.normalized * Mathf.Atan(r * -fracTimesAntiFish) * theta2 / denomEquirectangularUV;
                    }
                }

                // Maps the distorted point back to [-1,1] so that the caller's
                // OglScreenToEquirectangular can undo it; z is dropped on the conversion back to
                // Vector2.
                equirectangularUV.x = (equirectangularUV.x * 2) - 1;
                equirectangularUV.y = (equirectangularUV.y * 2) - 1;
                               
                return equirectangularUV;
            };
                                    
            // A zoomUV of zero is replaced by NearZero, so 1 / shaderZoom becomes very large but
            // finite.
            float shaderZoom = shaderParams.zoomUV != 0f ? shaderParams.zoomUV : NearZero;

            // first thing we want to do for a shader is move the UV coordinate system into 
            // something we can more easily work with - from 0.0 -> 1.0 to [-1.0,0.0] -> [1.0,1.0]
            uv = EquirectangularToOglScreen(uv);


            //apply same normalized distance transform as the frag shader to scale uvs
            uv = uv * (1 / shaderZoom);

            // apply radial distortion to fix fish-eye perspective - this is needed 
            // because the uv's were computed for the original sphere and its radius
            uv = RadialDistortion(uv);
            uv = OglScreenToEquirectangular(uv);
                        
            //okay now we can figure out how the UVs for the hemisphere would look if they were
            // passed to a frag shader instead of a vert shader, because the linear interpolation
            // used between uvs on the OpenGL side ruins image quality. 
            // step 1: convert uvs back into the space used for frag shader calculations
            uv = EquirectangularToOglScreen(uv);

            //apply same normalized distance transform as the frag shader to scale uvs
            uv = uv * (1 / shaderZoom);

            // step 2: re-apply transform that will be used on frag shader side for texel lookups.
            // the end result of this is that, when linear interpolated, the UV coords for the 
            // hemisphere reflect the effect they will have when they are applied per pixel
            uv = OglScreenToEquirectangular(uv);

            uvs[i] = uv;
        }
    }




    #region POV Pins
    /// <summary>
    /// Destroys the GameObject of each button and empties the dictionary. Pinned buttons in
    /// pinnedPOVButtons are left untouched.
    /// </summary>
    void ClearPOVPins()
    {
        foreach(var button in povInstances.Values)
        {
            Destroy(button.gameObject);
        }
        povInstances.Clear();
    }

    /// <summary>
    /// Rebuilds the buttons from scratch. Each pin sits pin.distance units from the camera root
    /// along its normalized position and faces back toward the root. For example, position (0,0,10)
    /// with distance 40 lands 40 units straight ahead. Dictionary.Add throws when two pins target
    /// the same POV.
    /// </summary>
    void ConfigurePOVPins(GamePOVPin[] pins)
    {
        ClearPOVPins();
        for(int i = 0; i < pins.Length; ++i)
        {
            var pin = pins[i];
            System.Func<Vector3, Vector3> directionToPinPosition = delegate (Vector3 direction) {
                return cameraRoot.position + Vector3.Normalize(direction) * pin.distance;
            };

            Vector3 aimPosition = (Vector3)pin.position;
            Vector3 pinPosition = directionToPinPosition(aimPosition);
            Quaternion pinRotation = Quaternion.LookRotation(cameraRoot.position - pinPosition);
            GameObject pinInstance = null;

            if (this.useSchematic)
            {
                pinInstance = Instantiate(povSchematicButtonPrefab, pinPosition, pinRotation);
            }
            else
            {
                pinInstance = Instantiate(povButtonPrefab, pinPosition, pinRotation);
            }

            POVButtonUI povButton = pinInstance.GetComponentInChildren<POVButtonUI>();
            DisplayPOVPreview(povButton);
            string targetPOVID = pin.targetPOVID;
            povButton.POVID = targetPOVID;
            // The VR button switches POV with a fade and records the entry as "PovIcon";
            // targetPOVID is copied into a local so that each closure keeps its own pin's target.
            povButton.vrButton.Init(delegate () {

                TutorialPopupUI.FlagTutorialAsComplete("POV");
                ChangePOV(targetPOVID, true, false, "PovIcon");
            });
            if (!string.IsNullOrEmpty(pin.iconURL))
                povButton.iconImage.SetImage(pin.iconURL);

            if(!string.IsNullOrEmpty(pin.schematicURL) && povButton.Schematic != null)
            {
                povButton.Schematic.SourceImage.SetImage(pin.schematicURL);
            }
            
            povButton.CreatePipe(cameraRoot, pin);          
            

            // When a schematic exists, its click handler switches POV with method "PovSchematic",
            // and its image size follows the pin distance.
            if (povButton.Schematic != null)
            {
                // if a schematic is set, then we want to listen for clicks on the schematic instead of the pin
                povButton.Schematic.OnClickCallback =  delegate () {
                    ChangePOV(targetPOVID, true, false, "PovSchematic");
                };
                povButton.Schematic.UpdateImageSizeBaseOnPinDistance(pin.distance);
            }

            povInstances.Add(pin.targetPOVID, povButton);
        }
        // Icons are set here because the new buttons start without profiles.
        RefreshProfileIcons();
    }

    /// <summary>
    /// Moves and re-pipes existing buttons in place, without recreating them. It does nothing until
    /// ConfigurePOVPins has made some buttons, and each pin's target must already be a key in
    /// povInstances.
    /// </summary>
    void RefreshPOVPins(GamePOVPin[] pins)
    {
        if (povInstances.Values.Count > 0)
        {
            for (int i = 0; i < pins.Length; ++i)
            {
                var pin = pins[i];
                System.Func<Vector3, Vector3> directionToPinPosition = delegate (Vector3 direction) {
                    return cameraRoot.position + Vector3.Normalize(direction) * pin.distance;
                };

                Vector3 aimPosition = (Vector3)pin.position;
                Vector3 pinPosition = directionToPinPosition(aimPosition);
                Quaternion pinRotation = Quaternion.LookRotation(cameraRoot.position - pinPosition);


                povInstances[pin.targetPOVID].transform.position = pinPosition;
                povInstances[pin.targetPOVID].transform.rotation = pinRotation;

                povInstances[pin.targetPOVID].RefreshPipe(cameraRoot, pin);
            }
        }
    }

    /// <summary>
    /// Runs every frame in magic-window mode only. While the camera is turning, or within the
    /// deactivate timer after a turn, every button is held pressed; after that a button is released
    /// only when its HoverDetector reports no hover.
    /// </summary>
    IEnumerator UpdatePOVPinBehavior()
    {
        while(true)
        {
            if(PlatformManager.IsMagicWindow())
            {
                for(int i = 0 ; i < povInstances.Values.Count; i++)
                {
                    POVButtonUI curButton = povInstances[povInstances.Keys.ElementAt(i)];
                    VRButtonSprite curButtonSprite = curButton.backgroundCollider.GetComponent<VRButtonSprite>();
                    // This is called once per button and has side effects. A large turn stamps the
                    // current time and resets the head pose, so the later calls in the same frame
                    // still return true through the timer branch.
                    if(CameraMovedWithinTimeThreshold())
                    {
                        curButtonSprite.SetIsDown(true);
                    }
                    else
                    {                       
                        var hoverDetector = curButton.backgroundCollider.gameObject.GetComponent<HoverDetector>(); 
                        if(hoverDetector != null)
                        {
                            if(!hoverDetector.IsHoveredOver())
                            {
                                curButtonSprite.SetIsDown(false);
                            }
                        }
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Waits one frame at a time until the button's collider has a HoverDetector, then fades the
    /// pipe renderers while hover, or recent camera movement in magic-window mode, is active. Alpha
    /// moves by realDeltaTime per frame and is clamped to [0, 0.5]. The loop ends when the detector
    /// is destroyed.
    /// </summary>
    IEnumerator FadePipesCoroutine(POVButtonUI buttonUI, List<Renderer> pipeRenderer)
    {   
        HoverDetector hoverDetector = null;
        while (hoverDetector == null)
        {   
            hoverDetector = buttonUI.backgroundCollider.GetComponent<HoverDetector>();
            yield return null;
        }
        
        var isDown = false;
        hoverDetector.onHoverStart += () => { isDown = true; };
        hoverDetector.onHoverEnd += () => { isDown = false; };
        
        float currentAlpha = 0.0f;
        while(hoverDetector != null)
        {
            var isDownFinal = isDown;
            if(PlatformManager.IsMagicWindow() && CameraMovedWithinTimeThreshold())
            {
                isDownFinal = true;
            }
            currentAlpha += ((isDownFinal ? 1:-1) * 1.0f * realDeltaTime);
            currentAlpha = Mathf.Clamp(currentAlpha, 0.0f, 0.5f);
            Color usedColor = new Color(1f,1f,1f,currentAlpha);

            foreach(Renderer renderer in pipeRenderer)
            {
                if(renderer is SpriteRenderer)
                    (renderer as SpriteRenderer).color = usedColor;
                else
                    renderer.material.color = usedColor;
            }
            yield return null;
        } 
    }
    #endregion


    void DisplayPOVPreview(POVButtonUI buttonUI)
    {
    }

    /// <summary>
    /// Every switch is logged. With no earlier POV it counts as an entry from "MainMenu"; otherwise
    /// the exit is logged with the elapsed time times 1000, so 2.5 s becomes 2500. With a fade, the
    /// screens and the camera darkener fade to black and the darkener then runs the callback;
    /// without one, the callback runs at once.
    /// </summary>
    public void ChangePOV(string newPOVID, bool fadeEffect, bool firstPlaying = false, string methodOfEntry = "PovIcon")
    {
        // log pov analytics
        var gameID = ((GameDatabase)GameDataManager.instance.database).baseGameData.id;
        if (currentPOV != null)
        {
            // log POV exited event and session timer
            var povSessionTimerSeconds = (long)((Time.realtimeSinceStartup - timeOnLastPOVChange)*1000.0f);
            DeviceAnalytics.Instance.LogEvent_PovExited(gameID, currentPOV.ID, povSessionTimerSeconds);

            // log POV entered event
            DeviceAnalytics.Instance.LogEvent_PovEntered(gameID, newPOVID, methodOfEntry);
        }
        else
        {
            // log POV entered event
            DeviceAnalytics.Instance.LogEvent_PovEntered(gameID, newPOVID, "MainMenu");
        }

        // restart session timer
        timeOnLastPOVChange = Time.realtimeSinceStartup;

        System.Action callback = delegate ()
        {
            ChangePOVFadeCallback(newPOVID, firstPlaying, fadeEffect);
        };

        ClearPOVPins();
        if (fadeEffect)
        {
            FadeScreens(true); //fade before video stop
            cameraDarkener.Fade(true, callback);
        }
        else
        {
            callback();
        }

        // This branch checks the POV being switched to, so the crowd sound matches the new POV
        // with or without a fade.
        var targetPOV = database.povs[newPOVID];
        // The crowd sound is set right away from the database entry, even while the fade is still
        // running.
        if (crowdSoundController != null && targetPOV != null)
        {
            if (targetPOV.isReplays)
                crowdSoundController.MuteCrowdSound();
            else
                crowdSoundController.PlayCrowdSound();
        }

        playerCrosshair.ResetCrossHairHits(!PlatformManager.IsMagicWindow());

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The fadeOut parameter receives ChangePOV's fadeEffect.
    /// </summary>
    void ChangePOVFadeCallback(string newPOVID, bool firstPlaying, bool fadeOut = true)
    {
        var oldPOV = currentPOV;

        currentPOV = database.povs[newPOVID];
        if(currentPOV == null)
        {
            Debug.LogError("Could not find POVID: " + newPOVID);
        }

        bool videoChanged = true;

        // A new video is treated as needed unless both the old and new POVs are non-replay and
        // their first video URIs match; then the running video keeps playing.
        if (oldPOV != null && !oldPOV.isReplays && !currentPOV.isReplays)
            videoChanged = (oldPOV.videoDataList[0].uri != currentPOV.videoDataList[0].uri );
        
        // Listeners are told here and again in the completion callback, once the screen and pins
        // are set up.
        if(changedStadiumView != null)
        {
            changedStadiumView(currentPOV);
        }
        // Runs when the video is ready. It seeks to the position saved from the previous video,
        // clears that position, and fades the screens back in except for replay POVs.
        Action<bool> VideoReadyCallback = delegate (bool success ) {

            if(lastPovPosition > 0)
            {
                stadiumMoviePlayer.SeekTo(lastPovPosition);
                lastPovPosition = 0;
            }
            if (currentPOV == null || !currentPOV.isReplays)
                FadeScreens(false);
        };
        Action callback = delegate () {
            if (changedStadiumView != null)
            {
                changedStadiumView(currentPOV);
            }

            RefreshScreen();            

            cameraDarkener.Fade(false);
            
            if (currentPOV != null)
            {
                ConfigurePOVPins(currentPOV.pins);
            }
            
        };
        // The completion callback repositions the screen, lifts the darkener and builds the new
        // POV's pins.
        StartCoroutine(PlayVideoCoroutine(videoChanged, firstPlaying, VideoReadyCallback, callback));        
    }

    /// <summary>
    /// Waits for the data events first. A new video saves the outgoing position and ends the old
    /// video, unless this is the first play. Replays reset replay events; normal POVs select the
    /// screen object and use the placeholder frame if it downloaded without error. Both branches
    /// then wait for the suite. The completion callback is invoked right after PlayVideo returns
    /// and is not awaited against the ready callback.
    /// </summary>
    IEnumerator PlayVideoCoroutine(bool videoChanged,
                                   bool firstPlaying,
                                   Action<bool> videoReadyCallback,
                                   Action completionCallback)
    {
        while(!DataEventsManager.instance.EventsReady())
        {
            yield return null;
        }

        if (videoChanged)
        {
            if (!firstPlaying)
            {
                lastPovPosition = stadiumMoviePlayer.mediaPlayer.GetCurrentPosition();
                stadiumMoviePlayer.EndVideo();
            }

            if (currentPOV.isReplays)
            {
                //for replays, just tell VideoTime to reset to start.
                videoReadyCallback(true);
                DataEventsManager.instance.ResetReplayEvents();

                while (!suiteLoaded)
                {
                    yield return null;
                }
            }
            else
            {
                WWW textureWWW = null;
                if (povInitialFrames.ContainsKey(currentPOV.ID))
                {
                    textureWWW = povInitialFrames[currentPOV.ID];
                    if (!string.IsNullOrEmpty(textureWWW.error))
                    {
                        textureWWW = null;
                    }
                }
                var targetObject = GetAndUpdateScreenObjects(currentPOV.screen.meshType);
                while (!suiteLoaded)
                {
                    yield return null;
                }
                
                stadiumMoviePlayer.PlayVideo(currentPOV.videoDataList, targetObject, textureWWW, videoReadyCallback);
            }
        }
        else
        {
            videoReadyCallback(true);
        }

        completionCallback();
    }

    /// <summary>
    /// Fades only the screens whose objects are active in the hierarchy, so inactive mesh types
    /// keep their darkener state.
    /// </summary>
    void FadeScreens(bool fadeToBlack)
    {
        foreach (ScreenData data in screenDataList)
        {
            if (data.targetObject.activeInHierarchy)
                data.fader.Fade(fadeToBlack);
        }
    }

    /// <summary>
    /// Groups the player list by its stadium-view custom property. In spectator mode the spectated
    /// player is left out, so a POV whose only occupant is that player keeps an empty list.
    /// </summary>
    void RefreshPlayerLocations()
    {
        playerLocations.Clear();

        foreach (PhotonPlayer player in NetworkUtils.playerList)
        {
            bool playerIsInPOV = player.customProperties.ContainsKey(HashtableKeys.STADIUM_VIEW_ID_KEY);
            if (playerIsInPOV)
            {
                string povID = player.customProperties[HashtableKeys.STADIUM_VIEW_ID_KEY].ToString();

                if (!playerLocations.ContainsKey(povID))
                {
                    playerLocations.Add(povID, new List<PhotonPlayer>());
                }
                if (SpectatorCameraController.spectatorMode)
                {
                    if (SpectatorCameraController.spectatedPlayerID != player.ID)
                        playerLocations[povID].Add(player);
                }
                else
                {
                    playerLocations[povID].Add(player);
                }

            }
        }
    }

    /// <summary>
    /// Clears the icons on all current buttons, then sets profiles for each pin of the current POV
    /// that has both players and a button. Pinned buttons are refreshed the same way by their
    /// POVID.
    /// </summary>
    void RefreshProfileIcons()
    {
        foreach (var markerUI in povInstances.Values)
        {
            markerUI.ClearIcons();
        }

        if (currentPOV != null)
        {
            foreach (var pin in currentPOV.pins)
            {
                string key = pin.targetPOVID;
                if (playerLocations.ContainsKey(key) && povInstances.ContainsKey(key))
                {
                    povInstances[key].SetProfiles(playerLocations[key]);
                }
            }
        }

        foreach (var pinnedButton in pinnedPOVButtons)
        {
            pinnedButton.ClearIcons();
            if (playerLocations.ContainsKey(pinnedButton.POVID))
            {
                pinnedButton.SetProfiles(playerLocations[pinnedButton.POVID]);
            }
        }
    }

    /// <summary>
    /// Element 1 is taken as the table of changed properties. Locations and icons are rebuilt only
    /// when the stadium-view key is among the changes.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        ExitGames.Client.Photon.Hashtable props = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        if (props.ContainsKey(HashtableKeys.STADIUM_VIEW_ID_KEY))
        {
            RefreshPlayerLocations();
            RefreshProfileIcons();
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer lostPlayer)
    {
        RefreshPlayerLocations();
        RefreshProfileIcons();
    }

    

    /// <summary>
    /// Added buttons stay in the list and get their profile icons from RefreshProfileIcons.
    /// </summary>
    public void AddNewPinnedPOVButton(POVButtonUI povButton)
    {
        pinnedPOVButtons.Add(povButton);
    }

    public GamePOV getCurrentPOV()
    {
        return currentPOV;
    }

    public void EndVideo()
    {
        stadiumMoviePlayer.EndVideo();
    }

    public void RefreshScreen()
    {
        ConfigureScreen(currentPOV);
    }

    /// <summary>
    /// Needs currentPOV to be set, because it reads currentPOV.pins.
    /// </summary>
    public void ResetPOVPins()
    {
        ConfigurePOVPins(currentPOV.pins);
    }

    /// <summary>
    /// Returns the pin's offset from the camera root; it needs a button for povID in povInstances.
    /// </summary>
    public Vector3 GetPOVPosition(string povID)
    {
        return povInstances[povID].transform.position - cameraRoot.position;
    }

    /// <summary>
    /// check if camera was moved within corresponding threshold 
    /// </summary>
    /// <returns></returns>
    public bool CameraMovedWithinTimeThreshold()
    {
        // Example with the defaults of 5 and 1 s: a 7 degree turn returns true and stamps the
        // time. With no further turn it keeps returning true for 1 s of real time and returns
        // false after that.
        var returnVal = false;

        if (touchLookController.LastTouchRotationDeltaAngle() > angleThresholdForHovering ||
            touchLookController.LastHeadTrackDeltaAngle() > angleThresholdForHovering)
        {
            lastCameraAngleMovedTime = Time.realtimeSinceStartup;
            touchLookController.UpdateLastRecordHeadPose();
            returnVal = true;
        }
        else
        {
            if (Time.realtimeSinceStartup - lastCameraAngleMovedTime <= povDeactivateTimerAfterMove)
                returnVal = true;
        }

        return returnVal;
    }

    //used to flush timer data in last session
    private void OnApplicationQuit()
    {
        // The POV exit is logged only if a POV was set.
        double povSessionTimerSeconds = (Time.realtimeSinceStartup - timeOnLastPOVChange) * 1000.0f;
        // Returns before logging anything when no game database is loaded; the game-exit event
        // reuses the time since the last POV switch.
        var gameDatabase = GameDataManager.instance.database as GameDatabase;
        if (gameDatabase == null)
            return;
        var gameID = gameDatabase.baseGameData.id;

        if (currentPOV != null)
            DeviceAnalytics.Instance.LogEvent_PovExited(gameID, currentPOV.ID, povSessionTimerSeconds);
        DeviceAnalytics.Instance.LogEvent_GameExited(gameID, povSessionTimerSeconds, "Application Quit");
    }
}
