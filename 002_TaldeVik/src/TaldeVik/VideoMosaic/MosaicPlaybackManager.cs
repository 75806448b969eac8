/*
 * Plays the mosaic stream through one AVPro MediaPlayer and builds the screens that show parts of
 * it. PlayVideo decides whether the open stream can be reused. SetupScreens then instantiates a
 * MosaicScreenSetup prefab and rewrites each non-hero screen mesh so that its UVs show the frame
 * regions of one active quad. Clicks from the setup come back through SwitchHeroFeed, which copies
 * the clicked screen's UVs onto the hero mesh, and through SwitchAudioFeed, which picks the audio
 * track for this client. The reset flag forces the next SetupScreens to rebuild even when the
 * prefab has not changed.
 */
using TaldeVik;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using TaldeVik.Utils;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TaldeVik.VideoMosaic
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class MosaicPlaybackManager : IDisposable
    {
        [Inject]
        DiContainer Container;

        [Inject]
        MediaPlayer moviePlayer;

        MosaicScreenSetup screenSetup;
        MosaicScreenSetup screenSetupPrefab;
        List<VideoQuad> videoQuads;
        List<SolveTor.VideoData> videoDataList;
        Mesh heroMesh;
        /// <summary>
        /// Whole-screen rect; a first segment equal to it means the quad fills its screen and the
        /// existing mesh vertices are kept.
        /// </summary>
        Rect unitRect = new Rect(0,0,1,1);
        /// <summary>
        /// Holds -100 until SwitchHeroFeed records a click; CreateNewScreen passes it to each new
        /// setup so that the chosen feed is restored after a rebuild.
        /// </summary>
        int currentScreenId = -100;
        /// <summary>
        /// When true, SetupScreens recreates the screen setup; StopVideo and the reopen path of
        /// PlayVideo set it.
        /// </summary>
        bool reset;

        public void SetMediaPlayer(MediaPlayer player)
        {
            moviePlayer = player;
        }

        /// <summary>
        /// Reuses the open stream when the new video list matches the previous one element by
        /// element and no reset is pending. Otherwise it closes the stream and, if at least one
        /// screen is active, reopens it from the first entry's URI. In the reuse path with no
        /// active screens, the video is closed and the list cleared, so the next call takes the
        /// reopen path.
        /// </summary>
        public void PlayVideo(MosaicScreenSetup setup, MosaicMetaData mosaicData, int activeScreens, System.Action callback = null)
        {
            if (videoDataList != null && mosaicData.videoDataList.SequenceEqual(videoDataList) && reset == false)
            {
                SetupScreens(setup, mosaicData, currentScreenId);
                if (activeScreens < 1)
                {
                    moviePlayer.CloseVideo();
                    videoDataList = null;
                }
                ShowScreen(callback);
            }
            else
            {
                moviePlayer.CloseVideo();
                // Set before SetupScreens so the screens are rebuilt for the newly opened stream;
                // cleared once setup is done.
                reset = true;

                if (activeScreens > 0)
                {
                    // Opens the first video entry's URI with autoplay; later entries are not
                    // opened here.
                    moviePlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, mosaicData.videoDataList[0].uri, true);

                    videoDataList = mosaicData.videoDataList;
                    SetupScreens(setup, mosaicData, currentScreenId);
                    ShowScreen(callback);
                }
                else
                {
                    SetupScreens(setup, mosaicData, currentScreenId);
                    ShowScreen(callback);
                }
                reset = false;
            }
        }

        /// <summary>
        /// Hides the setup, then DelayedCallback shows it again after one second and runs the
        /// callback. The coroutine is started on the MediaPlayer component because this class has
        /// no coroutine host of its own.
        /// </summary>
        void ShowScreen(System.Action callback = null)
        {
            screenSetup.gameObject.SetActive(false);
            moviePlayer.StartCoroutine(DelayedCallback(callback));
        }

        IEnumerator DelayedCallback(System.Action callback = null)
        {
            yield return new WaitForSeconds(1);
            screenSetup.gameObject.SetActive(true);
            if(callback != null)
            {
                callback();
            }
        }

        public void StopVideo()
        {
            moviePlayer.CloseVideo();
            heroMesh = null;
            reset = true;
        }

        /// <summary>
        /// Destroys any previous setup instance and instantiates the prefab through the Zenject
        /// container so its injections are filled. It then parents the instance under the
        /// MediaPlayer and hooks its click and audio callbacks. screenSetupPrefab remembers the
        /// prefab so SetupScreens can tell when a different layout is requested.
        /// </summary>
        void CreateNewScreen(MosaicScreenSetup setup, int screenId)
        {
            if (screenSetup != null)
            {
                heroMesh = null;
                UnityEngine.Object.Destroy(screenSetup.gameObject);
            }
            Debug.Log("Create new screen");
            screenSetupPrefab = setup;
            screenSetup = Container.InstantiatePrefab(setup.gameObject).GetComponent<MosaicScreenSetup>();
            screenSetup.transform.SetParent(moviePlayer.transform);
            screenSetup.transform.Reset();

            screenSetup.OnScreenClickCallback += SwitchHeroFeed;
            screenSetup.OnAudioSwitchCallback += SwitchAudioFeed;
            screenSetup.currentScreenId = screenId;
        }

        /// <summary>
        /// Selects sound for the quad with this id. Volume goes to 0 when the quad, or a track for
        /// the configured client, is missing; otherwise it goes to 1 with that track selected. An
        /// index at or beyond the stream's track count, e.g. 2 with two tracks, is only logged and
        /// the current track stays.
        /// </summary>
        void SwitchAudioFeed(int id)
        {
            var videoQuad = videoQuads.Find(x => x.id == id);

            if (videoQuad == null)
            {
                moviePlayer.Control.SetVolume(0);
                return;
            }

            var track = videoQuad.audioTracks.Find(t => t.clientId == ConfigurationManager.BuildConfiguration.ClientId);
            if (track == null)
            {
                moviePlayer.Control.SetVolume(0);
                return;
            }

            int audioTrackId = track.audioTrack;
            moviePlayer.Control.SetVolume(1);
            var audioTrackCount = moviePlayer.Info.GetAudioTrackCount();
            if (audioTrackId < audioTrackCount)
                moviePlayer.Control.SetAudioTrack(audioTrackId);
            else
            {
                Debug.LogError($"[Mosaic] This audio track is not available in the stream. AudioTrackId: {audioTrackId} AudioTrackCount: {audioTrackCount}");
            }
        }

        /// <summary>
        /// Shows the clicked screen's frame region on the hero screen by copying its UVs. Clicks
        /// are ignored until SetupScreens has found a hero mesh, or when no screen has that id.
        /// </summary>
        void SwitchHeroFeed(int id)
        {
            MosaicScreen screen = screenSetup.screens.Find(x => x.id == id);
            if (heroMesh == null || screen == null)
            {
                return;
            }
            var screenMesh = screen.renderer.GetComponent<MeshFilter>().mesh;

            heroMesh.uv = screenMesh.uv;
            currentScreenId = id;
        }

        /// <summary>
        /// Does nothing unless the prefab differs from the last one or reset is set. After a
        /// rebuild, active quads are paired in order with non-hero screens, so the setup needs at
        /// least as many non-hero screens as there are active quads; MosaicScreensData supplies
        /// that count plus one screen for the hero.
        /// </summary>
        void SetupScreens(MosaicScreenSetup setup, MosaicMetaData mosaicData, int screenId)
        {
            var shouldReset = false;
            if (setup != screenSetupPrefab || reset)
            {
                CreateNewScreen(setup, currentScreenId);
                shouldReset = true;
            }

            if (!shouldReset)
            {
                return;
            }

            videoQuads = mosaicData.videoQuads.FindAll(x => x.isActive == true);

            heroMesh = null;

            var nonHeroScreens = screenSetup.NonHeroScreens;

            for (int i = 0; i < videoQuads.Count; i++)
            {
                SetupMesh(nonHeroScreens[i], videoQuads[i]);
            }

            var heroScreen = screenSetup.HeroScreen;

            if (heroScreen != null)
            {
                heroMesh = heroScreen.renderer.GetComponent<MeshFilter>().mesh;
            }
        }

        void SetupMesh(MosaicScreen screen, VideoQuad quad)
        {
            screen.id = quad.id;
            RedrawMosaicMesh(screen.renderer, quad.videoSegments);
        }


        /// <summary>
        /// Builds the UVs for one screen. When the first segment covers the whole screen, only that
        /// segment is used and the existing mesh receives four new UVs. Otherwise a new mesh is
        /// stitched from one quad per segment, each placed by segmentCoords inside the old mesh's
        /// bounds, and it replaces the filter's mesh.
        /// </summary>
        void RedrawMosaicMesh(MeshRenderer renderer, List<VideoSegment> segments)
        {
            var meshFilter = renderer.GetComponent<MeshFilter>();
            var mesh = meshFilter.mesh;
            // Bounds are read before any mesh replacement, so each stitched quad is positioned
            // within the original screen's extent.
            var bounds = mesh.bounds;

            if (segments[0].segmentCoords.Equals(unitRect))
            {
                List<Vector2> uvList = new List<Vector2>();
                SetUVsOnQuad(uvList, segments[0].mainCoords, segments[0].rotation);
                mesh.uv = uvList.ToArray();
            }
            else
            {
                Mesh newSegmentMesh = new Mesh();
                newSegmentMesh.name = "StitchedMesh";

                List<Vector3> verticeList = new List<Vector3>();
                List<Vector2> uvList = new List<Vector2>();
                List<int> trianglesList = new List<int>();

                segments.ForEach(config =>
                {
                    // The vertex count before this quad is added is the base index its triangles
                    // refer to; e.g. the second segment starts at 4.
                    var lastTriangle = verticeList.Count;
                    MakeNewQuad(verticeList, config.segmentCoords, bounds);
                    SetTriangles(trianglesList, lastTriangle);
                    SetUVsOnQuad(uvList, config.mainCoords, config.rotation);
                });

                newSegmentMesh.vertices = verticeList.ToArray();
                newSegmentMesh.triangles = trianglesList.ToArray();
                newSegmentMesh.uv = uvList.ToArray();
                meshFilter.mesh = newSegmentMesh;
            }
        }

        /// <summary>
        /// Adds four corners in the order bottom-left, top-right, bottom-right, top-left, scaling
        /// the segment's fractions by the bounds. With bounds min (-0.5,-0.5), size (1,1) and
        /// segment (0.5,0,0.5,1), x runs from 0 to 0.5 and y from -0.5 to 0.5; z is always 0.
        /// </summary>
        void MakeNewQuad(List<Vector3> verticeList, Rect segment, Bounds bounds)
        {
            verticeList.Add(new Vector2(bounds.min.x + (segment.x * bounds.size.x),
                                bounds.min.y + (segment.y * bounds.size.y)));
            verticeList.Add(new Vector2(bounds.min.x + (segment.xMax * bounds.size.x),
                                bounds.min.y + (segment.yMax * bounds.size.y)));
            verticeList.Add(new Vector2(bounds.min.x + (segment.xMax * bounds.size.x),
                                bounds.min.y + (segment.y * bounds.size.y)));
            verticeList.Add(new Vector2(bounds.min.x + (segment.x * bounds.size.x),
                                bounds.min.y + (segment.yMax * bounds.size.y)));
        }
        /// <summary>
        /// Produces UVs in the same corner order as MakeNewQuad, so each vertex gets its matching
        /// corner of uvRect.
        /// </summary>
        void SetUVsOnQuad(List<Vector2> uvList, Rect uvRect, float rotation)
        {
            // setup default uv configs
            List<Vector2> UVs = new List<Vector2>();
            UVs.Add(new Vector2(uvRect.x, uvRect.y));
            UVs.Add(new Vector2(uvRect.xMax, uvRect.y));
            UVs.Add(new Vector2(uvRect.xMax, uvRect.yMax));
            UVs.Add(new Vector2(uvRect.x, uvRect.yMax));

            // Rotation is truncated to whole quarter turns: 90 gives 1, 270 gives 3, 450 gives 1
            // and 45 gives 0 (no change). -90 gives -1, because the C# remainder keeps the sign.
            var rotY = (int)rotation / 90 % 4;
            if (rotY != 0)
            {
                RotateUVList(UVs, rotY);
            }

            // Reads positions 0, 2, 1, 3 of the counter-clockwise list to match MakeNewQuad's
            // vertex order.
            uvList.Add(UVs[0]);
            uvList.Add(UVs[2]);
            uvList.Add(UVs[1]);
            uvList.Add(UVs[3]);
        }
        /// <summary>
        /// Rotates the list in place. A positive n moves the first n items to the end; a negative n
        /// moves the last |n| items to the front. For [a,b,c,d], n=1 gives [b,c,d,a] and n=-1 gives
        /// [d,a,b,c].
        /// </summary>
        void RotateUVList(List<Vector2> array, int n)
        {
            if (n > 0)
            {
                List<Vector2> range = array.GetRange(0, n);
                array.RemoveRange(0, n);
                array.AddRange(range);
            }
            else
            {
                n = Mathf.Abs(n);
                List<Vector2> range = array.GetRange(array.Count - n, n);
                array.RemoveRange(array.Count - n, n);
                array.InsertRange(0, range);
            }
        }
        /// <summary>
        /// Adds two triangles per quad from base index lastTriangle: corners 0,1,2 and 0,3,1 in
        /// MakeNewQuad's order. These are bottom-left, top-right, bottom-right and bottom-left,
        /// top-left, top-right.
        /// </summary>
        void SetTriangles(List<int> triangles, int lastTriangle)
        {
            triangles.Add(lastTriangle);
            triangles.Add(lastTriangle + 1);
            triangles.Add(lastTriangle + 2);

            triangles.Add(lastTriangle);
            triangles.Add(lastTriangle + 3);
            triangles.Add(lastTriangle + 1);
        }

        /// <summary>
        /// Closes the stream if a player has been set.
        /// </summary>
        public void Dispose()
        {
            if(moviePlayer != null)
            {
                moviePlayer.CloseVideo();
            }
        }
    }
}
