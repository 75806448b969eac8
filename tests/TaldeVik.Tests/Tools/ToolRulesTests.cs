using System.Collections.Generic;
using cydarel.proto.utils;
using cydarel.unium;
using UnityEngine;
using VRPanorama;
using Xunit;

namespace TaldeVik.Tests.Tools
{
    /// <summary>The rules the debug server and the recording key rest on.</summary>
    public class ToolRulesTests : EngineTest
    {
        [Fact]
        public void TheSpaceKeyStartsAndStopsTheRecording()
        {
            VRCapture capture = null;
            LoadScene("Recording", () =>
            {
                var go = new GameObject("Recorder");
                capture = go.AddComponent<VRCapture>();
                capture.enabled = false;
                go.AddComponent<RecordingController>();
            });
            Input.PressKey(KeyCode.Space);
            EngineLoop.Step();
            Assert.True(capture.enabled);
            EngineLoop.Step();
            Assert.True(capture.capturedFrames > 0);
            Input.PressKey(KeyCode.Space);
            EngineLoop.Step();
            Assert.False(capture.enabled);
        }

        [Fact]
        public void RoutesMatchTheLongestPathAtASlashOrDotBoundaryAndExactRoutesOnlyThemselves()
        {
            var router = new Router();
            var about = router.Add("/about", (req, path) => { });
            var aboutMe = router.Add("/about/me", (req, path) => { });
            var exact = router.Add("/q", (req, path) => { });
            exact.ExactMatch = true;

            Assert.Same(aboutMe, router.Find("/about/me/x"));
            Assert.Same(about, router.Find("/about.json"));
            Assert.Same(about, router.Find("/about"));
            Assert.Null(router.Find("/aboutus"));
            Assert.Same(exact, router.Find("/q"));
            Assert.Null(router.Find("/q/scene"));
        }

        [Fact]
        public void TheReflectorWritesJsonAndStopsAtItsDepthLimits()
        {
            Assert.Equal("{\"a\":1,\"b\":[true,\"x\"]}", JsonReflector.Reflect(new Dictionary<string, object> { { "a", 1 }, { "b", new List<object> { true, "x" } } }));
            Assert.Equal("[[[]]]", JsonReflector.Reflect(new List<object> { new List<object> { new List<object> { 1 } } }));
            Assert.Equal((ushort)0x3412, Endian.Swap((ushort)0x1234));
            Assert.Equal(0x44332211u, Endian.Swap(0x11223344u));
        }
    }
}
