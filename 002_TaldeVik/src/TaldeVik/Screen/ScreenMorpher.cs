/*
 * Places a screen root from SolveTor.GamePOVScreen data. For the two sphere mesh types, it also
 * rewrites the mesh's UVs and triangle list. Start snapshots the original UVs and triangles, and
 * every reshape starts from those copies, so remaps do not compound across calls. Start must
 * therefore run before MorphTo. The shader type picks a panorama crop, a fisheye barrel correction
 * or a fisheye-to-equirect projection. Triangles with any vertex UV outside 0..1 are then dropped.
 */
namespace TaldeVik.Screen
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;


    public class ScreenMorpher : MonoBehaviour
    {
        [SerializeField]
        private Transform screenRoot;
        [SerializeField]
        private MeshFilter meshFilter;
        private Vector2[] baseUVs;
        private int[] baseTriangles;
        private const float NearZero = 0.0000001f;

        public void Start()
        {
            // Cloned so later writes to mesh.uv and mesh.triangles never alter the baseline.
            baseUVs = (Vector2[]) meshFilter.mesh.uv.Clone();
            baseTriangles = (int[]) meshFilter.mesh.triangles.Clone();
        }

        public void MorphTo(SolveTor.GamePOVScreen screen)
        {
            screenRoot.position = screen.position;
            screenRoot.rotation = Quaternion.Euler(screen.rotation);
            screenRoot.localScale = screen.scale;

            // Screen Shape
            if (screen.meshType == SolveTor.GamePOVScreen.MeshType.TerminatorSphere || screen.meshType == SolveTor.GamePOVScreen.MeshType.LatLongSphere)
            {
                ReshapeMesh(screen);
            }
        }

        private void ReshapeMesh(SolveTor.GamePOVScreen screenData)
        {
            Mesh mesh = meshFilter.mesh;
            // Shader types with no remap keep the original UVs, but the triangle filter below
            // still runs.
            Vector2[] newUVs = (Vector2[])baseUVs.Clone();
            List<int> triangles = new List<int>();
            

            if (screenData.shaderType == SolveTor.GamePOVScreen.ShaderType.Pano)
                RemapUVsPano(newUVs, screenData.shaderParams);
            else if (screenData.shaderType == SolveTor.GamePOVScreen.ShaderType.Fisheye)
                RemapUVsFisheye(newUVs, screenData.shaderParams);
            else if (screenData.shaderType == SolveTor.GamePOVScreen.ShaderType.FisheyeToEquiRect)
                RemapUVsFisheyeToEquiRect(newUVs, new Vector2(Mathf.PI, Mathf.PI/2));

            Func<Vector2, bool> isInsideUnitRange = (uv => 0 <= uv.x && uv.x <= 1 && 0 <= uv.y && uv.y <= 1);

            // Reads the index array three at a time, one triangle per pass. Dropped triangles
            // leave their vertices in the mesh, unreferenced.
            for (int i = 0; i < baseTriangles.Length;)
            {
                int vi1 = baseTriangles[i++];
                int vi2 = baseTriangles[i++];
                int vi3 = baseTriangles[i++];

                // If any UV lies outside 0..1, dont add triangle. This will stretch our remaining UVs
                if (isInsideUnitRange(newUVs[vi1]) && isInsideUnitRange(newUVs[vi2]) && isInsideUnitRange(newUVs[vi3]))
                {
                    triangles.Add(vi1);
                    triangles.Add(vi2);
                    triangles.Add(vi3);
                }
            }

            mesh.uv = newUVs;
            mesh.triangles = triangles.ToArray();
        }

        private void RemapUVsPano(Vector2[] uvs, SolveTor.ScreenShaderParams shaderParams)
        {
            // A missing pano vector leaves every UV unchanged.
            if (shaderParams.pano == null)
            {
                Debug.LogError("shaderParams.pano is null. Please fix on backend!");
                return;
            }

            for (int i = 0; i < uvs.Length; i++)
            {
                Vector2 uv = uvs[i];
                // Maps min to 0 and max to 1. With pano.z 0.25 and pano.w 0.75, x 0.5 becomes 0.5
                // and x 0.1 becomes -0.3, which the triangle filter then removes. The y range uses
                // 1-pano.y to 1-pano.x, so the vertical bounds are read flipped.
                Func<float, float, float, float> NormalizeValue = (value, min, max) => (value - min) / (max - min);
                uv.x = NormalizeValue(uv.x, shaderParams.pano.z, shaderParams.pano.w);
                uv.y = NormalizeValue(uv.y, 1 - shaderParams.pano.y, 1 - shaderParams.pano.x);
                uvs[i] = uv;
            }
        }

        private void RemapUVsFisheye(Vector2[] uvs, SolveTor.ScreenShaderParams shaderParams)
        {
            for (int i = 0; i < uvs.Length; i++)
            {
                var newCoords = uvs[i];

                //0.Flip and center UV coords
                Func<Vector2, Vector2> FlipAndCenter = (coord =>
                {
                    coord.y = 1 - coord.y;
                    coord.x = coord.x * 2 - 1;
                    coord.y = coord.y * 2 - 1;
                    return coord;
                });

                // 1. Scale and map newCoords
                Func<Vector2, Vector2> ScaleAndMapNewCoords = (coord =>
                {
                    coord.x = (coord.x + 1) / 2;
                    coord.y = (coord.y + 1) / 2;
                    coord.y = 1 - coord.y;
                    return coord;
                });

                //2. Do "inverted_barrel_undistortion"
                Func<Vector2, Vector2> InvertedBarrelUndistortion = (coord =>
                {
                    Vector2 uv = new Vector2(
                        (coord.x + 1) / 2,
                        (coord.y + 1) / 2
                    );

                    Vector2 earthUV = new Vector2(0.5f, 0.5f);
                    // sqrt(0.5), about 0.707, the distance from the centre to a corner.
                    float rMax = earthUV.magnitude;

                    Vector2 delta = uv - earthUV;
                    float rUV = delta.magnitude;

                    // barrelPower 0.5 gives k 0 and leaves points where they are. Above 0.5 the
                    // tan branch runs; below it, the atan branch.
                    float k = 6.28318548f / (2 * rMax) * (shaderParams.barrelPower - 0.5f);
                    float antiFishMag = k > 0 ? rMax : earthUV.y;

                    Vector3 result;
                    if (k == 0)
                        result = uv;
                    else
                    {
                        var antiFishEye = k * shaderParams.antiFisheyeMult;

                        if (k > 0)
                        {

                            float tan = Mathf.Tan(antiFishMag * antiFishEye);
                            if (tan == 0)
                                tan = NearZero;
                            // Dividing by the same function at antiFishMag keeps a point at radius
                            // antiFishMag fixed: tan(m·a)·m/tan(m·a) is m. A point at the centre
                            // has a zero delta and stays at the centre.
                            result = earthUV + delta.normalized * Mathf.Tan(rUV * antiFishEye) * antiFishMag / tan;
                        }
                        else
                        {
                            float atan = Mathf.Atan(antiFishMag * -antiFishEye);
                            if (atan == 0)
                                atan = NearZero;
                            result = earthUV + delta.normalized * Mathf.Atan(rUV * -antiFishEye) * antiFishMag / atan;
                        }
                    }

                    result.x = result.x * 2 - 1;
                    result.y = result.y * 2 - 1;
                    return result;
                });

                // A zoom of 0 becomes NearZero, which scales coordinates by 1e7 and pushes them
                // far outside 0..1.
                float zoomUV= shaderParams.zoomUV == 0 ? NearZero : shaderParams.zoomUV;
                
                // The zoom is applied twice. With k 0 and zoomUV 2, uv (1,0.5) becomes (0.5,0)
                // centred, then (0.75,0.5), then (0.25,0), and ends at (0.625,0.5): an effective
                // 4× zoom about the centre.
                newCoords = FlipAndCenter(newCoords);
                newCoords *= 1.0f / zoomUV;
                newCoords = InvertedBarrelUndistortion(newCoords);
                newCoords = ScaleAndMapNewCoords(newCoords);
                newCoords = FlipAndCenter(newCoords);
                newCoords *= 1.0f / zoomUV;
                newCoords = ScaleAndMapNewCoords(newCoords);

                uvs[i] = newCoords;
            }
        }
        

        /// <summary>
        /// Treats centred coordinates as longitude over ±π and latitude over ±π/2. It builds a unit
        /// direction, then re-measures it as the angle from the y axis and the angle in the x-z
        /// plane, scaling the radius by 2/FOV on each axis. With FOV (π, π/2), the centre uv
        /// (0.5,0.5) gives direction (1,0,0), phi2 π/2 and radii 1 and 2, and lands at (1,0.5).
        /// </summary>
        private void RemapUVsFisheyeToEquiRect(Vector2[] uvs, Vector2 targetFOV)
        {
            //0.Flip and center UV coords
            Func<Vector2, Vector2> FlipAndCenter = (coord =>
            {
                coord.y = 1 - coord.y;
                coord.x = coord.x * 2 - 1;
                coord.y = coord.y * 2 - 1;
                return coord;
            });

            // 1. Scale and map newCoords
            Func<Vector2, Vector2> ScaleAndMapNewCoords = (coord =>
            {
                coord.x = (coord.x + 1) / 2;
                coord.y = (coord.y + 1) / 2;
                coord.y = 1 - coord.y;
                return coord;
            });
            
            for (int i = 0; i < uvs.Length; i++)
            {
                var newCoords = uvs[i];

                newCoords = FlipAndCenter(newCoords);

                float theta = Mathf.PI * newCoords.x;
                float phi = Mathf.PI / 2 * newCoords.y;

                float x = Mathf.Cos(phi) * Mathf.Cos(theta);
                float y = Mathf.Cos(phi) * Mathf.Sin(theta);
                float z = Mathf.Sin(phi);
                Vector3 vect = new Vector3(x,y,z);

                float theta2 = Mathf.Atan2(vect.z, vect.x);
                float phi2 = Mathf.Atan2(Mathf.Sqrt(vect.x* vect.x + vect.z* vect.z), vect.y);
                float rfish = 2f * phi2/targetFOV.x;
                float rfish2 = 2f * phi2/targetFOV.y;

                newCoords.x = rfish * Mathf.Cos(theta2);
                newCoords.y = rfish2 * Mathf.Sin(theta2);

                newCoords = ScaleAndMapNewCoords(newCoords);

                uvs[i] = newCoords;
            }
        }
    }
}
