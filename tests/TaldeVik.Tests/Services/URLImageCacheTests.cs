using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TaldeVik.Backend;
using TaldeVik.Configuration;
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Services
{
    /// <summary>
    /// URL images (TaldeVik.Core.URLImage) and their cache (URLImageRepository: textures in memory while an
    /// image holds them, the downloaded images on disk under the persistent data path with a manifest), with
    /// the backend stand-in serving the image and counting the requests it gets.
    /// </summary>
    public class URLImageCacheTests : EngineTest
    {
        const string ImagePath = "/images/blank.png";
        readonly BackendServer backend = new BackendServer();
        readonly string url;
        readonly byte[] imageFile;
        readonly string manifest = Path.Combine(Application.persistentDataPath, "ImageManifest");
        readonly string cacheDirectory = Path.Combine(Application.persistentDataPath, "CachedImages");

        public URLImageCacheTests()
        {
            var data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data");
            backend.Start(BackendServer.DefaultPrefix, data);
            url = BackendServer.DefaultPrefix.TrimEnd('/') + ImagePath;
            imageFile = File.ReadAllBytes(Path.Combine(data, "images", "blank.png"));
            // A fresh install: nothing cached on disk.
            if (File.Exists(manifest)) File.Delete(manifest);
            if (Directory.Exists(cacheDirectory)) Directory.Delete(cacheDirectory, true);
            StartApp(false);
        }

        public override void Dispose()
        {
            base.Dispose();
            backend.Dispose();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>The app starts (again): a fresh engine, the settings read (with PersistCachedImages as given)
        /// and the repository's static state as a new process has it (nothing in memory, no disk controller yet).</summary>
        static void StartApp(bool persistCachedImages)
        {
            EngineLoop.Reset();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ConfigurationManager.BuildConfiguration.PersistCachedImages = persistCachedImages;
            var repository = typeof(URLImageRepository);
            repository.GetField("urlImageDiskController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((IDictionary)repository.GetField("cachedImages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            ((IDictionary)repository.GetField("textureReferences", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        static URLImage Image(string url)
        {
            var image = new GameObject("Image").AddComponent<RawImage>().gameObject.AddComponent<URLImage>();
            image.SetImage(url);
            return image;
        }

        Texture2D Shown(URLImage image)
        {
            Assert.True(Until(() => image.RawImage.texture != null), "no texture; requests " + backend.Requests(ImagePath) + "\n" + string.Join("\n", Warnings));
            return (Texture2D)image.RawImage.texture;
        }

        /// <summary>Steps frames until the condition holds, for at most ten seconds and 600 frames (HTTP answers come in on later frames).</summary>
        static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frames = 0; !condition(); frames++)
            {
                if (clock.ElapsedMilliseconds > 10000 && frames > 600) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        string[] CachedFiles()
        {
            return Directory.Exists(cacheDirectory) ? Directory.GetFiles(cacheDirectory) : new string[0];
        }

        [Fact]
        public void AnImageIsDownloadedOnceThenReadFromDiskAfterARestart()
        {
            StartApp(true);
            var first = Image(url);
            var texture = Shown(first);
            Assert.Equal(1, backend.Requests(ImagePath));
            Assert.Equal(new[] { 1, 1 }, new[] { texture.width, texture.height });
            Assert.Equal(imageFile, texture.GetRawTextureData());
            // Stored on disk on a following frame, with the manifest naming it by its URL.
            Assert.True(Until(() => File.Exists(manifest)), "no manifest");
            Assert.Equal(imageFile, File.ReadAllBytes(CachedFiles().Single()));
            Assert.Contains(url, File.ReadAllText(manifest));

            // Another image of the same URL while the first one shows it: the texture in memory.
            Assert.Same(texture, Shown(Image(url)));
            Assert.Equal(1, backend.Requests(ImagePath));

            // The app starts again (the settings keep cached images): the image comes from the disk, no request.
            StartApp(true);
            var again = Shown(Image(url));
            Assert.NotSame(texture, again);
            Assert.Equal(imageFile, again.GetRawTextureData());
            Assert.Equal(new[] { 1, 1 }, new[] { again.width, again.height });
            Assert.Equal(1, backend.Requests(ImagePath));
        }

        [Fact]
        public void WithoutPersistingTheDiskCacheServesOneRunOnlyAndAFailedDownloadShowsNothing()
        {
            // The shipped settings do not keep cached images from one run to the next.
            Assert.False(ConfigurationManager.BuildConfiguration.PersistCachedImages);
            var first = Image(url);
            Shown(first);
            Assert.True(Until(() => File.Exists(manifest)));

            // In the same run, once no image holds the texture, a new image reads it from the disk.
            Object.Destroy(first.gameObject);
            EngineLoop.Step();
            Assert.Equal(imageFile, Shown(Image(url)).GetRawTextureData());
            Assert.Equal(1, backend.Requests(ImagePath));

            // The next run sweeps the cached files at its first image and downloads again.
            StartApp(false);
            var again = Image(url);
            Assert.Empty(CachedFiles());
            Assert.Equal(imageFile, Shown(again).GetRawTextureData());
            Assert.Equal(2, backend.Requests(ImagePath));

            // An image the backend does not have: an error is logged, the image shows nothing, nothing is cached.
            var missing = Image(BackendServer.DefaultPrefix + "images/missing.png");
            Assert.True(Until(() => Warnings.Any(w => w.Contains("Failed to load image") && w.Contains("missing.png"))));
            Assert.Null(missing.RawImage.texture);
            Assert.DoesNotContain("missing.png", File.ReadAllText(manifest));
        }

        [Fact]
        public void TwoImagesOfAnUncachedURLStartedInTheSameFrameShowOneTexture()
        {
            // Both downloads run; the one that ends second takes the texture the first put in the cache.
            var first = Image(url);
            var second = Image(url);
            var texture = Shown(first);
            Assert.Same(texture, Shown(second));
            Assert.Equal(imageFile, texture.GetRawTextureData());
        }
    }
}
