/*
 * Debug tool that records and replays camera rotations over Photon. On devices it stores
 * recordedObject's rotation and level time every frame; in the editor pressing R asks every other
 * client to send its recording to the master client, and the editor makes itself master once in a
 * room. Playback reads a StreamingAssets file of 20-byte records (time, then W, X, Y, Z floats)
 * into four looping curves that set rotatedTransform's rotation every frame. Received recordings
 * are only logged.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DebugRotationRecorder : Photon.MonoBehaviour {

    [SerializeField]
    private string fileName;

    [SerializeField]
    private bool isRecording;
    [SerializeField]
    private bool isPlaying;

    [SerializeField]
    private Transform recordedObject;
    [SerializeField]
    private Transform rotatedTransform;

    [SerializeField]
    private AnimationCurve[] recordingCurves;

    private List<Quaternion> rotations = new List<Quaternion>();
    private List<float> times = new List<float>();

    private void Awake()
    {
        // Recording is forced off in the editor, so only builds record.
        isRecording = Application.isEditor ? false : isRecording;
    }

    private IEnumerator Start()
    {
        if (isPlaying)
        {
            // Before playback, the two camera controllers on rotatedTransform are disabled,
            // leaving only the curves to set its rotation.
            rotatedTransform.GetComponent<MouseLook>().enabled = false;
            rotatedTransform.GetComponent<SpectatorCameraController>().enabled = false;
        }

        while (!NetworkUtils.inRoom)
        {
            yield return null;
        }

        if (Application.isEditor)
        {
            // The editor takes master so the RPCRecieveRotations replies, which target the master
            // client, reach it.
            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        }

        if (isPlaying)
        {
            CreateCurves();
        }
    }

    // Update is called once per frame
    void Update () {
		if (isPlaying && recordingCurves != null && recordingCurves.Length == 4)
        {
            // Curves are stored W, X, Y, Z in slots 0 to 3, while the Quaternion constructor takes
            // x, y, z, w, hence the 1, 2, 3, 0 order.
            Quaternion rot = new Quaternion(recordingCurves[1].Evaluate(Time.time), recordingCurves[2].Evaluate(Time.time), recordingCurves[3].Evaluate(Time.time), recordingCurves[0].Evaluate(Time.time));
            rotatedTransform.rotation = rot;
        }

        if (isRecording)
        {
            // Rotations and times are appended together, so their indexes stay paired for
            // SerializeData.
            rotations.Add(recordedObject.rotation);
            times.Add(Time.timeSinceLevelLoad);
        }

        if (Application.isEditor && Input.GetKeyDown(KeyCode.R))
        {
            photonView.RPC("RPCSendData", PhotonTargets.Others);
        }
    }

    [PunRPC]
    private void RPCSendData()
    {
        byte[] data = SerializeData();
        // The whole recording goes out as one byte array, 20 bytes per frame.
        photonView.RPC("RPCRecieveRotations", PhotonTargets.MasterClient, data);
    }

    [PunRPC]
    private void RPCRecieveRotations(byte[] data)
    {
        Debug.Log("Got rotations!");
    }

    private void CreateCurves()
    {
        recordingCurves = new AnimationCurve[] { new AnimationCurve(), new AnimationCurve(), new AnimationCurve(), new AnimationCurve() };
        foreach (AnimationCurve curve in recordingCurves)
        {
            // Looping wrap makes playback repeat from the first key after the last one.
            curve.postWrapMode = WrapMode.Loop;
        }

        // Read the file and create the curves
        using (FileStream dataStream = File.Open(Path.Combine(Application.streamingAssetsPath, fileName + ".RotationData"), FileMode.Open))
        {
            using (BinaryReader reader = new BinaryReader(dataStream))
            {
                int keyframeCount = 0;

                // Each pass reads one 20-byte record: a 100-byte file gives 5 keyframes. A length
                // that is not a multiple of 20 makes the last read throw EndOfStreamException, and
                // a missing file makes File.Open throw.
                for (long position = 0; position < dataStream.Length; position += (sizeof(float) * 5))
                {
                    float time = reader.ReadSingle();

                    float rotW = reader.ReadSingle();
                    float rotX = reader.ReadSingle();
                    float rotY = reader.ReadSingle();
                    float rotZ = reader.ReadSingle();

                    recordingCurves[0].AddKey(time, rotW);
                    recordingCurves[1].AddKey(time, rotX);
                    recordingCurves[2].AddKey(time, rotY);
                    recordingCurves[3].AddKey(time, rotZ);

                    keyframeCount++;
                }

                Debug.Log("Keyframe count: " + keyframeCount);
            }
        }

    }

    byte[] SerializeData()
    {
        byte[] data = null;

        using (MemoryStream m = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(m))
            {
                // Writes the same layout CreateCurves reads; with nothing recorded the result is
                // an empty array.
                for (int i = 0; i < rotations.Count; i++)
                {
                    writer.Write(times[i]);

                    writer.Write(rotations[i].w);
                    writer.Write(rotations[i].x);
                    writer.Write(rotations[i].y);
                    writer.Write(rotations[i].z);
                }

                data = m.ToArray();
            }
        }
        return data;
    }

    /// <summary>
    /// Photon callback on a master switch; it only logs whether the local player is the new master.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (newMasterClient.ID == PhotonNetwork.player.ID)
        {
            Debug.Log("I am the new master!");
        }
        else
        {
            Debug.Log("I am NOT the new master!");
        }
    }
}
