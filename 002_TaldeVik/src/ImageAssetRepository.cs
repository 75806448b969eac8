/*
 * Holds image assets in a set and looks up a URL by key with a linear scan. The lookup returns
 * null when no asset has that key, and Add ignores a null batch.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;

/// <summary>
/// This repository stores a URL to named image assets.
/// </summary>
public class ImageAssetRepository
{
  private readonly HashSet<ImageAsset> assetRepository = new HashSet<ImageAsset>();

  public string GetUrl(string key)
  {
    var match = assetRepository.FirstOrDefault(asset => asset.key == key);
    return match == null ? null : match.url;
  }

  public void Add(IEnumerable<ImageAsset> imageAssets)
  {
    if (imageAssets != null)
    {
      foreach(ImageAsset asset in imageAssets)
      {
        assetRepository.Add(asset);
      }    
    }
  }
}
