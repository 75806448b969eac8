/*
 * Serves images by URL through three tiers: an in-memory dictionary, a disk cache described by a
 * JSON manifest, and finally a web download. Each caller receives a TextureReference. A per-URL
 * count is incremented for each reference and decremented when one is disposed. At zero, the
 * texture goes back to a pool keyed by width, height and format for reuse. Disk reads and writes
 * wait frame by frame on a shared flag so only one runs at a time.
 */
using TaldeVik;
using TaldeVik.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;

#pragma warning disable CS1591

namespace TaldeVik.Core
{
	/// <summary>
	/// A struct containing meta data about an cached image, it's subpath and texture specs
	/// </summary>
	public struct CachedImageMetadata
	{
		/// <summary>
		/// Path relative to Application.persistentDataPath where the raw texture bytes were
		/// written.
		/// </summary>
		public string subpath;
		public CachedImageSpecs specs;

		public override string ToString()
		{
			return $"[CachedImageMetadata] Subpath: {subpath}\nWSpecs: {specs}";
		}
	}

	/// <summary>
	/// Used as the pool's dictionary key, so two specs match only when width, height and format are
	/// all equal.
	/// </summary>
	public struct CachedImageSpecs
	{
		public int width;
		public int height;
		public TextureFormat format;

		public override string ToString()
		{
			return $"[CachedImageSpecs] Width: {width}\nHeight: {height}\nFormat: {format}";
		}
	}

	public static class URLImageRepository
	{
		/// <summary>
		/// URL to the single shared texture in memory. The companion dictionary counts live
		/// references per URL.
		/// </summary>
		private static Dictionary<string, Texture2D> cachedImages = new Dictionary<string, Texture2D>();
		private static Dictionary<string, int> textureReferences = new Dictionary<string, int>();

		private static URLImageDiskController urlImageDiskController;

		/// <summary>
		/// Created lazily on first use. Its constructor reads the manifest and may delete cached
		/// files, so the first access performs disk I/O.
		/// </summary>
		private static URLImageDiskController URLImageDiskController => urlImageDiskController ?? (urlImageDiskController = new URLImageDiskController());

		public static IObservable<ITextureReference> GetOrDownloadImage(string url, IProgress<float> progress = null)
		{
			// Try to return it from memory
			if (cachedImages.ContainsKey(url))
			{
				// A memory hit emits synchronously and still increments the reference count.
				return Observable.Return(CreateNewReference(url, cachedImages[url]));
			}

			// Try to return it from disk
			if (URLImageDiskController.InManifest(url))
			{
				// A disk hit puts the texture into the memory cache before the reference is
				// created, so the release logic can find it.
				return URLImageDiskController.LoadImageFromDisk(url)
					.Do(texture => cachedImages[url] = texture)
					.Select(texture => CreateNewReference(url, texture));
			}

			// Finally the expensive part
			return ObservableWWW.GetWWW(url, null, progress)
				.Where(www => www.isDone)
				.Select(www =>
				    {
				        // Another request for the same URL may have finished while this one
				        // downloaded. Reusing that texture keeps one texture per URL, and this
				        // download is discarded.
				        if (cachedImages.ContainsKey(url))
				        {
				            www.Dispose();
				            return CreateNewReference(url, cachedImages[url]);
				        }

				        // The downloaded texture supplies only the dimensions and format. Its
				        // pixels are reloaded into a pooled texture and it is destroyed
				        // afterwards.
				        var tex = www.textureNonReadable;

				        var specs = new CachedImageSpecs
				        {                
				            width = tex.width,
				            height = tex.height,
				            format = tex.format
				        };

				        var poppedTexture = URLImageDiskController.pool.Pop(specs);

				        www.LoadImageIntoTexture(poppedTexture);


				        cachedImages[url] = poppedTexture;

				        // The raw bytes are read now, but the file write runs later once the disk
				        // lock is free.
				        URLImageDiskController.SaveImageToDisk(url, poppedTexture);

				        UnityEngine.Object.Destroy(tex);

				        www.Dispose();

				        return CreateNewReference(url, poppedTexture);
				    });
		}

		/// <summary>
		/// Each call adds one to the URL's count, and disposing the reference subtracts one. For
		/// example, two calls for one URL give a count of 2. Disposing one leaves 1, and disposing
		/// the other returns the texture to the pool and removes both entries.
		/// </summary>
		private static TextureReference CreateNewReference(string url, Texture2D texture)
		{
			var reference = new TextureReference(texture);
			if (textureReferences.ContainsKey(url))
			{
				textureReferences[url]++;
			}
			else
			{
				textureReferences[url] = 1;
			}

			reference.disposedStream.Subscribe(x =>
			{
				var refs = --textureReferences[url];
				if (refs <= 0)
				{
					URLImageDiskController.pool.Release(cachedImages[url]);
					cachedImages.Remove(url);
					textureReferences.Remove(url);
				}
			});

			return reference;
		}
	}

	public class URLImageDiskController
	{
		/// <summary>
		/// Both names are combined with persistentDataPath. The manifest name forms a single JSON
		/// file path, and the images folder forms the directory for image files.
		/// </summary>
		private const string CachedImageDirectory = "CachedImages";
		private const string CachedImageManifestDirectory = "ImageManifest";

		private Dictionary<string, CachedImageMetadata> fileManifest = new Dictionary<string, CachedImageMetadata>();
		/// <summary>
		/// Set while a disk read or write is in progress; each disk operation polls it every frame
		/// before starting.
		/// </summary>
		private bool isLocked;
		public URLImagePool pool = new URLImagePool();

		public URLImageDiskController()
		{
			// Load CachedDataManifest
			var manifestPath = Path.Combine(Application.persistentDataPath, CachedImageManifestDirectory);
			// Without a manifest file, the cache starts empty and every URL misses on disk.
			if (File.Exists(manifestPath))
			{
				var fileContents = File.ReadAllText(manifestPath);
				fileManifest = Newtonsoft.Json.JsonConvert
					.DeserializeObject<Dictionary<string, CachedImageMetadata>>(fileContents);
			}

			var persistentDirectory = Path.Combine(Application.persistentDataPath, CachedImageDirectory);

			// Sweep dir if not set to persist
			if (!ConfigurationManager.BuildConfiguration.PersistCachedImages)
			{
				// Remove manifest entries.
				if (Directory.Exists(persistentDirectory))
				{
					foreach (string file in Directory.GetFiles(persistentDirectory))
					{
						File.Delete(file);
					}
				}

				fileManifest.Clear();
			}

			// We may need to create the subdirectory as well.
			if (!Directory.Exists(persistentDirectory))
			{
				Directory.CreateDirectory(persistentDirectory);
			}
		}

		public bool InManifest(string url)
		{
			return fileManifest.ContainsKey(url);
		}

		public IObservable<Texture2D> LoadImageFromDisk(string url)
		{
			byte[] data = null;
			var persistentDataPath = Application.persistentDataPath;
			// Waits for the first frame with the lock free, then claims it. First completes the
			// stream after that single frame.
			return Observable.First(Observable.EveryUpdate(),
				       _ => !isLocked)
				.Do(_ => isLocked = true)
				.Select(_ =>
				{
					// Requires the URL to be in the manifest, which callers check with InManifest;
					// a missing key throws.
					var metadata = fileManifest[url];
					var path = Path.Combine(persistentDataPath, metadata.subpath);
					data = File.ReadAllBytes(path);
					return metadata;
				})
				.Select(metaData =>
				{
					// Pops a texture with the stored specs so its size and format match the raw
					// bytes being loaded.
					var texture = pool.Pop(metaData.specs);
					texture.LoadRawTextureData(data);
					texture.Apply();
					// Released here on success; DoOnError releases it if reading or loading
					// throws.
					isLocked = false;
					return texture;
				})
				.DoOnError(_ => isLocked = false);
		}


		public void SaveImageToDisk(string url, Texture2D texture)
		{
			var imageData = texture.GetRawTextureData();
			var persistentDataPath = Application.persistentDataPath;
			// A fresh GUID file name per save. Saving the same URL again points the manifest at
			// the new file.
			var subpath = Path.Combine(CachedImageDirectory, Guid.NewGuid().ToString());
			var metadata = new CachedImageMetadata
			{
				subpath = subpath,
				specs = new CachedImageSpecs
				{
					width = texture.width,
					height = texture.height,
					format = texture.format
				}
			};
			// Subscribed immediately and never returned, so callers cannot observe when the write
			// finishes or whether it fails.
			Observable.First(Observable.EveryUpdate(),
				       _ => !isLocked)
				.Do(_ => isLocked = true)
				.Do(_ =>
				{
					var path = Path.Combine(persistentDataPath, subpath);
					File.WriteAllBytes(path, imageData);
					fileManifest[url] = metadata;
					var manifestPath = Path.Combine(persistentDataPath, CachedImageManifestDirectory);
					// The whole manifest is serialized and rewritten on every save.
					var json = Newtonsoft.Json.JsonConvert.SerializeObject(fileManifest);
					File.WriteAllText(manifestPath, json);
				})
				.Subscribe(_ =>
				{
					isLocked = false;
				}, ex =>
				{
					isLocked = false;
					UnityEngine.Debug.LogException(ex);
				});
		}
	}

	public class URLImagePool
	{
		private Dictionary<CachedImageSpecs, List<Texture2D>> pool = new Dictionary<CachedImageSpecs, List<Texture2D>>();

		/// <summary>
		/// Reuses the oldest pooled texture with exactly these specs, or creates a new one without
		/// mipmaps.
		/// </summary>
		public Texture2D Pop(CachedImageSpecs specs)
		{
			if (pool.ContainsKey(specs))
			{
				var texture = pool[specs][0];
				pool[specs].RemoveAt(0);
				if (pool[specs].Count == 0)
				{
					// Empty lists are removed so that a present key always means at least one
					// texture is available.
					pool.Remove(specs);
				}

				return texture;
			}

			return new Texture2D(specs.width, specs.height, specs.format, false);
		}

		public void Release(Texture2D texture)
		{
			// Specs are read back from the texture so it returns to the bucket that a later Pop
			// with the same specs will search.
			var specs = new CachedImageSpecs
			{
				width = texture.width,
				height = texture.height,
				format = texture.format
			};
			if (!pool.ContainsKey(specs))
			{
				pool[specs] = new List<Texture2D>();
			}

			pool[specs].Add(texture);
		}
	}
}

#pragma warning restore CS1591
