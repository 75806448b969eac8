/*
 * Places the video screen and, for the lat-long sphere meshes, rewrites that mesh's UVs so the
 * chosen video projection lands on it. ConfigureScreen gives the injected player to the AVPro
 * ApplyToMesh, points it at the renderer listed for the screen's mesh type, and sets the root
 * transform. It then calls ReshapeMesh, which remaps a copy of the cached original UVs through the
 * pano, fisheye or fisheye-to-equirect function. ReshapeMesh keeps only triangles whose three UVs
 * stay inside [0,1]. GetAndUpdateScreenObjects activates the object for one mesh type and hides
 * the others.
 */
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class ScreenController : MonoBehaviour
{
    [Inject]
    private MediaPlayer mediaPlayer;

    [SerializeField]
    private Transform screenRoot;

    [SerializeField]
    private List<ScreenData> screenDataList;

    [SerializeField]
    private ApplyToMesh applyToMesh;

    /// <summary>
    /// Captured per mesh on the first ReshapeMesh call for that mesh and never refreshed. Every later
    /// reshape starts from these, so remaps never stack on top of each other.
    /// </summary>
    private Vector2[] baseUVs;
    private int[] baseTriangles;
    private readonly Dictionary<Mesh, Vector2[]> baseUVsByMesh = new Dictionary<Mesh, Vector2[]>();
    private readonly Dictionary<Mesh, int[]> baseTrianglesByMesh = new Dictionary<Mesh, int[]>();

    /// <summary>
    /// Stands in for zero divisors in the fisheye math so that divisions stay finite.
    /// </summary>
    private const float NearZero = 0.0000001f;

    /// <summary>
    /// Inspector pairing of a mesh type with the object that carries its MeshFilter and
    /// MeshRenderer. The lookups below use the last entry whose type matches.
    /// </summary>
    [Serializable]
    private struct ScreenData
    {
        public SolveTor.GamePOVScreen.MeshType meshType;
        public GameObject targetObject;
    }

    public void ApplyDefaultTexture()
    {
        // Assigns only when renderer, material and default texture all exist. Reading .material
        // gives the renderer its own material instance.
        if(applyToMesh.MeshRenderer != null && applyToMesh.MeshRenderer.material != null && applyToMesh.DefaultTexture != null)
        {
            applyToMesh.MeshRenderer.material.mainTexture = applyToMesh.DefaultTexture;
        }
    }

    public void ConfigureScreen(SolveTor.GamePOVScreen screen)
    {
        // Fills the player only when none is set, so a player already assigned on ApplyToMesh is
        // kept.
        if (applyToMesh.Player == null && mediaPlayer != null)
        {
            applyToMesh.Player = mediaPlayer;
        }

        // This is null when no list entry matches the mesh type.
        applyToMesh.MeshRenderer = GetRenderer(screen.meshType);

        screenRoot.position = screen.position;
        screenRoot.rotation = Quaternion.Euler(screen.rotation);
        screenRoot.localScale = screen.scale;
        // Only the two sphere types are reshaped; other meshes keep their UVs and triangles.
        if(screen.meshType == SolveTor.GamePOVScreen.MeshType.LatLongSphere || screen.meshType == SolveTor.GamePOVScreen.MeshType.LatLongSphereInverted)
        {
            ReshapeMesh(screen);
        }
    }

    private void ReshapeMesh(SolveTor.GamePOVScreen screenData)
    {
        // MeshFilter.mesh returns an instance owned by this object, so the edits below leave the
        // shared mesh asset untouched.
        Mesh mesh = GetMesh(screenData.meshType);

        if(!baseUVsByMesh.TryGetValue(mesh, out baseUVs))
        {
            baseUVs = (Vector2[])mesh.uv.Clone();
            baseUVsByMesh[mesh] = baseUVs;
        }
        if(!baseTrianglesByMesh.TryGetValue(mesh, out baseTriangles))
        {
            baseTriangles = (int[])mesh.triangles.Clone();
            baseTrianglesByMesh[mesh] = baseTriangles;
        }


        Vector2[] newUVs = (Vector2[])baseUVs.Clone();
        List<int> newTrianglesList = new List<int>();

        // Any other shader type leaves the UVs as copied, so only the bounds filter below applies.
        switch (screenData.shaderType)
        {
            case SolveTor.GamePOVScreen.ShaderType.Pano:
                RemapUVsPano(newUVs, screenData.shaderParams);
                break;
            case SolveTor.GamePOVScreen.ShaderType.Fisheye:
                RemapUVsFisheye(newUVs, screenData.shaderParams);
                break;
            case SolveTor.GamePOVScreen.ShaderType.FisheyeToEquiRect:
                // The target field of view is fixed here at π horizontally and π/2 vertically, not
                // read from shaderParams.
                RemapUVsFisheyeToEquiRect(newUVs, new Vector2(Mathf.PI, Mathf.PI * 0.5f));
                break;
        }

        Func<Vector2, bool> IsInBounds = (uv) =>
        {
            // Bounds are inclusive, and NaN fails every comparison, so a NaN UV counts as outside.
            return 0.0f <= uv.x && uv.x <= 1.0f && 0.0f <= uv.y && uv.y <= 1.0f;
        };

        {
            int i = 0;
            // Indices come in threes. A triangle survives only if all three of its vertices map
            // inside the texture, which cuts away the part of the sphere with no video pixels.
            while( i < baseTriangles.Length) {
                int vertIdx0 = baseTriangles[i++];
                int vertIdx1 = baseTriangles[i++];
                int vertIdx2 = baseTriangles[i++];

                if( IsInBounds(newUVs[vertIdx0]) && IsInBounds(newUVs[vertIdx1]) && IsInBounds(newUVs[vertIdx2]) )
                {
                    newTrianglesList.Add(vertIdx0);
                    newTrianglesList.Add(vertIdx1);
                    newTrianglesList.Add(vertIdx2);
                }
            }
        }

        // The vertex count is unchanged, so the trimmed triangle list still indexes valid
        // vertices.
        mesh.uv = newUVs;

        mesh.triangles = newTrianglesList.ToArray();
    }

    /// <summary>
    /// Stretches the pano window to fill [0,1]: x runs from pano.z to pano.w, and y from 1-pano.y
    /// to 1-pano.x, flipped. For example, with pano.z=0.25 and pano.w=0.75, x=0.5 stays 0.5, and
    /// x=0.1 becomes (0.1-0.25)/0.5 = -0.3, which the bounds filter then drops.
    /// </summary>
    private void RemapUVsPano(Vector2[] uvs, SolveTor.ScreenShaderParams shaderParams)
    {
        // If pano is missing, the method logs and returns, leaving the UVs unscaled. Equal min and
        // max would divide by zero and give infinities or NaN, which fail the bounds check.
        if (shaderParams.pano == null)
        {
            Debug.LogError("shaderParams.pano is null. Please fix on backend!");
            return;
        }

        for (int i= 0;i< uvs.Length;i++)
        {
            var coord = uvs[i];
            Func<float, float, float, float> Linstep = (value, min, max) =>
            {
                return (value - min) / (max - min);
            };
            coord.x = Linstep(coord.x, shaderParams.pano.z, shaderParams.pano.w);
            coord.y = Linstep(coord.y, 1.0f-shaderParams.pano.y, 1.0f-shaderParams.pano.x);
            uvs[i] = coord;

        }
    }

    /// <summary>
    /// For each UV: flip y and move to [-1,1], divide by zoomUV, apply the barrel lens warp, and
    /// return to [0,1]. Then move to [-1,1] again and divide by zoomUV a second time before the
    /// final return to [0,1]. Zoom is therefore applied once before the warp and once after it.
    /// </summary>
    private void RemapUVsFisheye(Vector2[] uvs, SolveTor.ScreenShaderParams shaderParams)
    {

        for(int i = 0; i < uvs.Length; i++)
        {
            var coord = uvs[i];

            Func<Vector2, Vector2> InvertYAndScaleByTwoAndShiftDownByOne = (v) => {
                v.y = 1.0f - v.y;
                v.x = v.x * 2.0f - 1.0f;
                v.y = v.y * 2.0f - 1.0f;
                return v;
            };

            Func<Vector2, Vector2> ShiftUpByOneAndScaleDownByTwoAndInvertY = (v) => {

                v.x = ( v.x + 1.0f) / 2.0f;
                v.y = ( v.y + 1.0f) / 2.0f;
                v.y = 1.0f - v.y;
                return v;
            };

            // Specializing for barrel distortion because that is what can be used to make the effect fit on a sphere. 
            Func<Vector2, Vector2> LensCoordToMapCoord = (v) => {
                // rmax is the half-diagonal of the unit square, about 0.707.
                float rmax = new Vector2(0.5f, 0.5f).magnitude;
                // boc undoes the [-1,1] mapping back to [0,1], and vec is its offset from the
                // centre.
                Vector2 boc = (v + new Vector2(1.0f, 1.0f)) / 2.0f;

                Vector2 vec = boc - new Vector2(0.5f, 0.5f);

                // rmax is the radius of the circle that passes through the corner of the barrel distorted plane where x & y are both 0
                // rf  is the size of the largest dimension of the video representing the circle that the corner of the barrel distorrted plane lies on.
                Func<Vector2, Vector2> toProj = (p) => {
                    // l sets the warp strength from barrelPower. It is zero at 0.5, positive above
                    // that (tangent warp) and negative below (arctangent warp). For example,
                    // barrelPower 1.0 gives l = 2π/(2·0.707)·0.5 ≈ 2.22.
                    float l = (2 * Mathf.PI) / (2.0f * rmax) * (shaderParams.barrelPower - 0.5f);

                    // for some reason this is exactly the right value to get this to line up perfectly.
                    float rf = l > 0.0f ? rmax : new Vector2(0.5f, 0.5f).y;

                    // With no warp, boc is returned and the caller maps it back to [-1,1], so the
                    // lens step leaves the point unchanged.
                    if(l == 0)
                    {
                        return boc;
                    }
                    else if( l > 0 )
                    {
                        // Dividing by tan(rf·l·antiFisheyeMult) normalises the result, so a point
                        // at radius rf stays at radius rf. A zero divisor is replaced by NearZero.
                        float denominator = Mathf.Tan(rf * l * shaderParams.antiFisheyeMult);
                        if( denominator == 0.0f )
                        {
                            denominator = NearZero;
                        }
                        // A zero vec normalises to zero in Unity, so the centre point stays at the
                        // centre.
                        return new Vector2(0.5f, 0.5f) + vec.normalized * Mathf.Tan(p.magnitude *l * shaderParams.antiFisheyeMult) * rf / denominator;
                    }
                    else {
                        // This mirrors the tangent branch with arctangent and -l, so points at
                        // radius rf again stay put.
                        float denominator = Mathf.Atan(rf * -l * shaderParams.antiFisheyeMult);
                        if (denominator == 0.0f)
                        {
                            denominator = NearZero;
                        }
                        return new Vector2(0.5f, 0.5f) + vec.normalized * Mathf.Atan(p.magnitude * -l * shaderParams.antiFisheyeMult) * rf / denominator;
                    }
                };

                Vector2 projected = toProj(vec);
                projected.x = projected.x * 2.0f - 1.0f;
                projected.y = projected.y * 2.0f - 1.0f;
                return projected;
            };

            // A zero zoomUV becomes NearZero so that 1/zoom stays finite. This scales coordinates
            // by 10,000,000, which pushes almost every vertex out of bounds.
            float zoomAdjust = shaderParams.zoomUV == 0.0f ? NearZero : shaderParams.zoomUV;

            // Transform to [-1, 1]
            coord = InvertYAndScaleByTwoAndShiftDownByOne(coord);

            coord *= 1.0f/ zoomAdjust;
            coord = LensCoordToMapCoord(coord);
            coord = ShiftUpByOneAndScaleDownByTwoAndInvertY(coord);

            // Transform to [-1, 1]
            coord = InvertYAndScaleByTwoAndShiftDownByOne(coord);
            coord *= 1.0f/ zoomAdjust;

            // back to [0, 1] for Texture Lookup
            coord = ShiftUpByOneAndScaleDownByTwoAndInvertY(coord);

            uvs[i] = coord;
        }


    }

    /// <summary>
    /// Treats each UV as an equirectangular longitude (x across ±π) and latitude (y across ±π/2)
    /// and turns it into a unit direction. It then takes that direction's angle from the +y axis
    /// and its bearing in the x–z plane. The result is a polar coordinate whose radius is twice the
    /// angle divided by targetFOV on each axis.
    /// </summary>
    private void RemapUVsFisheyeToEquiRect(Vector2[] uvs, Vector2 targetFOV)
    {
        Func<Vector2, Vector2> InvertYAndScaleByTwoAndShiftDownByOne = (v) => {
            v.y = 1.0f - v.y;
            v.x = v.x * 2.0f - 1.0f;
            v.y = v.y * 2.0f - 1.0f;
            return v;
        };

        Func<Vector2, Vector2> ShiftUpByOneAndScaleDownByTwoAndInvertY = (v) => {

            v.x = (v.x + 1.0f) / 2.0f;
            v.y = (v.y + 1.0f) / 2.0f;
            v.y = 1.0f - v.y;
            return v;
        };
        

        // Iterate UVs (terminology: inputUVs are from the projected fisheye texture, outputUVs are from the unit sphere)
        for (int i = 0; i < uvs.Length; i++)
        {
            var inputUV = uvs[i];

            // Transform [0, 1] -> [-1, 1]
            inputUV = InvertYAndScaleByTwoAndShiftDownByOne(inputUV);

            // Compute Output [-pi, pi]
            float theta = Mathf.PI * inputUV.x;
            // After the shift, inputUV.y is in [-1,1], so phi spans ±π/2.
            float phi = (Mathf.PI * 0.5f) * inputUV.y;

            float x = Mathf.Cos(phi) * Mathf.Cos(theta);
            float y = Mathf.Cos(phi) * Mathf.Sin(theta);
            float z = Mathf.Sin(phi);

            Vector3 outputUV = new Vector3(x, y, z);

            // Project Output [-pi, pi] -> Spherical Unit Map [0, 1]
            float longitude = Mathf.Atan2(outputUV.z, outputUV.x);
            // Angle between the direction and +y, from 0 to π.
            float latitude = Mathf.Atan2(Mathf.Sqrt(outputUV.x * outputUV.x + outputUV.z * outputUV.z), outputUV.y);

            // For example, the centre UV (0.5,0.5) becomes (0,0), which gives direction (1,0,0),
            // latitude π/2 and 2·latitude = π. With FOV (π, π/2) that makes tauX=1 and tauY=2;
            // longitude 0 then gives (1,0), which lands at UV (1, 0.5) after the final shift.
            float doubleLatitude = (2.0f * latitude);

            float tauX = doubleLatitude / targetFOV.x;
            float tauY = doubleLatitude / targetFOV.y;

            // Convert Polar Cooridinates If Longitude and Latitude back to [0, 1] cartesian in equirectangular space.
            // since these x and y coordinates are centered we should be able to just multiply by the radius r = tauX/2 and r = tauY/2 
            inputUV.x = tauX   * Mathf.Cos(longitude);
            inputUV.y = tauY  * Mathf.Sin(longitude);

            // Transform [-1, 1] -> [0, 1] to be passed into UV Attribute
            inputUV = ShiftUpByOneAndScaleDownByTwoAndInvertY(inputUV);

            uvs[i] = inputUV;
        }
    }

    /// <summary>
    /// Returns the mesh of the last matching list entry, or null when none matches.
    /// </summary>
    private Mesh GetMesh(SolveTor.GamePOVScreen.MeshType meshType)
    {
        Mesh targetMesh = null;

        foreach (var data in this.screenDataList)
        {
            if (data.meshType == meshType)
            {
                targetMesh = data.targetObject.GetComponent<MeshFilter>().mesh;
            }
        }

        return targetMesh;
    }

    /// <summary>
    /// Same matching rule as GetMesh, returning the MeshRenderer instead.
    /// </summary>
    private Renderer GetRenderer(SolveTor.GamePOVScreen.MeshType meshType)
    {
        Renderer renderer = null;

        foreach (var data in this.screenDataList)
        {
            if (data.meshType == meshType)
            {
                renderer = data.targetObject.GetComponent<MeshRenderer>();
            }
        }

        return renderer;
    }

    /// <summary>
    /// Activates the matching object and deactivates every other one. When nothing matches, every
    /// object ends up hidden, an error is logged and the method returns null.
    /// </summary>
    public GameObject GetAndUpdateScreenObjects(SolveTor.GamePOVScreen.MeshType meshType)
    {
        GameObject targetObject = null;
        foreach (var data in this.screenDataList)
        {
            if (meshType == data.meshType)
            {
                targetObject = data.targetObject;
                targetObject.SetActive(true);
            }
            else
            {
                data.targetObject.SetActive(false);
            }
        }

        if(targetObject == null)
        {
            Debug.LogError("No Target Object for MeshType: " + meshType);
        }

        return targetObject;
    }
}
