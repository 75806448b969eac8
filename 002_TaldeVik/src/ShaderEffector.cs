/*
 * Every frame, in the editor as well as in play mode, writes the effector's world position and
 * lossy scale, each multiplied by offset, into the shared material of shaderMesh as
 * _EffectorPosition and _EffectorScale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderEffector : MonoBehaviour
{
    public Transform effector;
    public MeshRenderer shaderMesh;
    public Material effectorMaterial;
    public float offset = 1;

    private Vector3 lastScale;
    private float audioTime;
    public float timeSinceLastDrag = 0;

    private void Awake()
    {
        effectorMaterial = shaderMesh.sharedMaterial;
    }

    // Update is called once per frame
    private void Update()
    {
        // The material is re-read every frame so that a swap on the mesh is picked up, and since
        // it is shared every renderer using it gets these values.
        effectorMaterial = shaderMesh.sharedMaterial;

        effectorMaterial.SetVector("_EffectorPosition",
            new Vector4(effector.position.x, effector.position.y, effector.position.z, 0) * offset);
        effectorMaterial.SetVector("_EffectorScale",
            new Vector4(effector.lossyScale.x, effector.lossyScale.y, effector.lossyScale.z, 0) * offset);
    }
}
