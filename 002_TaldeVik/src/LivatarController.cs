/*
 * Drives one player's networked avatar. A remote copy gets a dummy crosshair and, when shown, its
 * own visual instance. The local copy follows a local transform each frame and only spawns a voice
 * object. Start waits for the room, then registers an orphan handler keyed by
 * "PhotonVoiceController" plus the view ID, so the voice object spawned under that key reaches
 * HandleNewOrphanedVOIP. That handler and ShowCreateVisual both call RigVisualReferences, which
 * acts only once both the visual and the speaker exist, so either order of arrival works.
 * ShowCreateVisual, HideVisual and DeleteVisuals toggle the visual, crosshair and speaker together
 * and switch transform sync on or off.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class LivatarController : Photon.MonoBehaviour // Make sure this file is on every livatar prefab.
{
    [SerializeField]
    private GameObject livatarVisual;
    [SerializeField]
    private GameObject crosshairPrefab;
    /// <summary>
    /// Set only by MoveVisual; LivatarManager reads it to mark seats as taken.
    /// </summary>
    public POVStadiumView.Seat currentSeat { get; private set; }

    private PhotonVoiceSpeaker voiceSpeaker;
    private Crosshair crosshairInstance;
    private Transform localRotationController;
    private GameObject livatarVisualInstance;

    private ProfileIconUI profileIconUI;
    private LivatarAnimationController livatarAnimationController;
    private bool visualCreated = false;

    /// <summary>
    /// Key under which this avatar's voice object is spawned and claimed; it stays empty until
    /// Start has run inside a room.
    /// </summary>
    private string voipObjectID = "";

    /// <summary>
    /// Registers a new object by instantiated an empty gameobject that uses RPC to bootstrap all the other objects.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        //Wait for RPCs to be ready.
        while (!NetworkUtils.inRoom)
        {
            yield return null;
        }

        // Only remote avatars get a crosshair, flagged as a dummy and driven by this avatar's
        // transform, and it is left at the scene root.
        if (!this.photonView.isMine)
        {
            GameObject crosshairObject = Instantiate(crosshairPrefab);
            crosshairInstance = crosshairObject.GetComponent<Crosshair>();
            crosshairInstance.isDummy = true;
            crosshairInstance.controllerTransform = transform;
            crosshairInstance.transform.SetParent(null);
        }

        // Example: view ID 1001 gives "PhotonVoiceController1001"; the owner's ShowCreateVisual
        // and CreateVoiceObjectCoroutine spawn under the same key, so this view's handler claims
        // that object.
        voipObjectID = "PhotonVoiceController" + this.photonView.viewID;
        NetworkedResourceManager.instance.RegisterNewOrphanHandler(voipObjectID, HandleNewOrphanedVOIP);
    }

    private void HandleNewOrphanedVOIP(NetworkedResource newOrphanedVOIP)
    {
        // A newer voice object replaces any earlier one, for example after a resume respawns it,
        // so the old speaker is destroyed first.
        if (voiceSpeaker != null)
        {
            Destroy(voiceSpeaker.gameObject);
        }

        PhotonView voipView = newOrphanedVOIP.GetComponent<PhotonView>();
        voiceSpeaker = newOrphanedVOIP.gameObject.GetComponentInChildren<PhotonVoiceSpeaker>();

        // The speaker is rigged to the head only when the voice object belongs to this avatar's
        // owner.
        if (voipView.owner.ID == this.photonView.owner.ID)
        {
            RigVisualReferences();
        }

        // The voice connection is dropped and reopened after every new voice object arrives.
        PhotonVoiceNetwork.Disconnect();
        PhotonVoiceNetwork.Connect();
    }

    private void RigVisualReferences()
    {
        // Called both when the visual is created and when the voice arrives; whichever comes first
        // does nothing, and the second wires up lip sync, animation and the head-mounted speaker.
        if (livatarVisualInstance != null && voiceSpeaker != null)
        {
            LivatarLipSyncEffect lLSE = livatarVisualInstance.GetComponentInChildren<LivatarLipSyncEffect>();
            if (lLSE != null)
                lLSE.Init(this.photonView.owner);
            livatarAnimationController.Initialize(transform, this.photonView.isMine);
            voiceSpeaker.transform.SetParent(livatarAnimationController.headTransform);
            voiceSpeaker.transform.localPosition = Vector3.zero;
        }
    }

    private void ActivateStateSynchronision()
    {
        // Replacing the observed list means only PhotonTransformView is sent;
        // DeactivateStateSynchronision empties it, so a hidden avatar sends no transform.
        photonView.ObservedComponents = new System.Collections.Generic.List<Component>() { this.GetComponent<PhotonTransformView>() };
    }

    private void DeactivateStateSynchronision()
    {
        photonView.ObservedComponents = new System.Collections.Generic.List<Component>();
    }



    public void AddTransformController(Transform newLocalTransformController)
    {
        // Only the owning client may drive this avatar from a local transform; remote copies get
        // their pose from the network.
        if (!this.photonView.isMine)
        {
            Debug.LogError("You shouldn't add a local controller to a network-controlled LivatarController.");
            return;
        }


        // The controller is zeroed relative to its own parent, and Update copies its world pose
        // onto this object every frame.
        localRotationController = newLocalTransformController;
        localRotationController.localPosition = Vector3.zero;
        localRotationController.localRotation = Quaternion.identity;
    }

    public void ShowCreateVisual()
    {
        // The first call builds the visual; later calls only reactivate what exists, until
        // DeleteVisuals resets the flag.
        if (!visualCreated)
        {
            bool isMine = this.photonView.isMine;
            if (isMine)
            {
                if (!NetworkUtils.offlineMode)
                {
					// The local player gets no visual of its own, only a voice object, and none in
					// offline mode.
					NetworkedResourceManager.instance.Instantiate("PhotonVoiceController", voipObjectID);
                }
            }
            else
            {
                livatarVisualInstance = (GameObject)Instantiate(livatarVisual, transform.position, Quaternion.identity);
                livatarAnimationController = livatarVisualInstance.GetComponent<LivatarAnimationController>();
                RigVisualReferences();
                profileIconUI = livatarVisualInstance.GetComponentInChildren<ProfileIconUI>();
                profileIconUI.Init(this.photonView.owner);
            }
            visualCreated = true;
        }
        else
        {
            // Re-pins the speaker to the head, undoing HideVisual's move to the speaker pin.
            if (voiceSpeaker != null && livatarAnimationController != null)
            {
                voiceSpeaker.transform.SetParent(livatarAnimationController.headTransform);
                voiceSpeaker.transform.localPosition = Vector3.zero;
            }

            if (livatarVisualInstance != null)
            {
                livatarVisualInstance.SetActive(true);
            }
            if(crosshairInstance != null)
            {
                crosshairInstance.gameObject.SetActive(true);
            }
            
        }

        // Both paths resume sending the transform.
        ActivateStateSynchronision();
    }

    public void HideVisual(Transform speakerPin)
    {
        if (voiceSpeaker != null)
        {
            // The speaker is kept alive but moved to the given pin, so the voice still plays from
            // there while the avatar is hidden.
            voiceSpeaker.transform.SetParent(speakerPin);
            voiceSpeaker.transform.localPosition = Vector3.zero;
        }

        if (livatarVisualInstance != null)
        {
            livatarVisualInstance.SetActive(false);
        }
        if(crosshairInstance != null)
        {
            crosshairInstance.gameObject.SetActive(false);
        }

        DeactivateStateSynchronision();
    }

    public void DeleteVisuals()
    {
        if (livatarVisualInstance != null)
        {
            Destroy(livatarVisualInstance.gameObject);
        }
        if (crosshairInstance != null)
        {
            Destroy(crosshairInstance.gameObject);
        }
        if (voiceSpeaker != null)
        {
            Destroy(voiceSpeaker.gameObject);
        }
        // Cleared so the next ShowCreateVisual builds everything again.
        visualCreated = false;
    }

    public void MoveVisual(POVStadiumView.Seat seat)
    {
        currentSeat = seat;
        if (livatarVisualInstance != null)
        {
            livatarVisualInstance.transform.SetParent(seat.buttPin);
            livatarVisualInstance.transform.localPosition = Vector3.zero;
            // The animation controller is told the new seat pin as well.
            livatarAnimationController.buttParent = seat.buttPin;

            StartCoroutine(SetLocationCoroutine());
        }
    }

    private System.Collections.IEnumerator SetLocationCoroutine()
    {
        Transform cameraTransform = Camera.main.transform;

        //Set the visual to almost avatar's position, then wait a frame, then set it fully to local.
        livatarVisualInstance.transform.position = cameraTransform.position + (cameraTransform.forward * 100f - cameraTransform.up * 50f);

        yield return null;

        // The visual may have been destroyed during the one-frame wait.
        if (livatarVisualInstance != null)
        {
            livatarVisualInstance.transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
        if (localRotationController != null)
        {
            // Only local avatars have a controller (AddTransformController rejects remote ones),
            // so this makes the networked transform follow that local transform.
            transform.rotation = localRotationController.rotation;
            transform.position = localRotationController.position;
        }
    }

    private void OnDestroy()
    {
        // Destroys the visual, crosshair and speaker this avatar created or claimed.
        DeleteVisuals();
    }


    private void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            // Runs on resume only; pausing does nothing here.
            StartCoroutine(CreateVoiceObjectCoroutine());
        }
    }

    private System.Collections.IEnumerator CreateVoiceObjectCoroutine()
    {
        //Make sure voices are recreated after pausing.
        if (this.photonView.isMine && !NetworkUtils.offlineMode)
        {
            // Waits three seconds of real time, unaffected by timeScale, before respawning; the
            // new object then replaces the old one through HandleNewOrphanedVOIP.
            float endTime = Time.realtimeSinceStartup + 3f;
            while (Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }
			NetworkedResourceManager.instance.Instantiate("PhotonVoiceController", voipObjectID);
        }
    }
}
