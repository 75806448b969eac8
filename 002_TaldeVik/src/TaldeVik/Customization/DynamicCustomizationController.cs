/*
 * Applies downloadable textures to customizable scene items for the current content. Start waits
 * until CustomizationManager lists at least one item. For each non-null content it reads a
 * customization URL from the content keywords, fetches and parses JSON, and picks the preferred
 * data set. It then fans out over every item: it sets the item's Loading animator flag, downloads
 * the texture keyed by the item's name, and waits until the animator reaches the Done state. Only
 * then is the texture applied and the flag cleared.
 */
namespace TaldeVik.Customization
{
    using System;
    using System.Collections;
    using System.Linq;
    using AssetBundleDynamicCustomization;
    using TaldeVik.Data;
    using TaldeVik.Environment;
    using SolveTor;
    using SolveTor.DynamicCustomizationDataClass;
    using UniRx;
    using UnityEngine;
    using Zenject;

    public class DynamicCustomizationController : MonoBehaviour
    {
        [Inject]
        private EnvironmentProvider environmentProvider;

        private const string DoneState = "Base Layer.Done";
        private const string TransitionName = "Loading";

        private IEnumerator Start()
        {
            // Polls every 0.1 s; the pipeline below would fan out over an empty item list if it
            // started earlier.
            while (CustomizationManager.CustomizationItemList.Count < 1)
            {
                Debug.Log("waiting");
                yield return new WaitForSeconds(0.1f);
            }

            environmentProvider.CurrentContent
                .Where(content => content != null)
                .SelectMany(GetCustomizationData)
                .SelectMany(
                    customizationData => CustomizationManager.CustomizationItemList.ToObservable(),
                    (customizationData, customizationItem) =>
                    new {customizationData = customizationData, customizationItem = customizationItem}
                )
                .Do(customizationDataAndItem =>
                {
                    customizationDataAndItem.customizationItem.Anim.SetBool(TransitionName, true);
                })
                .SelectMany(customizationDataAndItem =>
                {
                    var url = customizationDataAndItem.customizationData
                        ?.GetCustomizationItemDataByKey(customizationDataAndItem.customizationItem.name)
                        ?.url;
                    return DownloadTexture(url)
                        .SelectMany(texture => SetTexture(customizationDataAndItem.customizationItem, texture));
                })
                .TakeUntilDestroy(this)
                .Subscribe();
        }

        private IObservable<CustomizationData> GetCustomizationData(Content content)
        {
            // The URL is held in the name of the first keyword whose type is the customization-URL
            // type; content without one yields an empty sequence and changes nothing.
            var url = content.keywords
                ?.FirstOrDefault(keyword => keyword.type == ReplayDatabase.KEYWORD_CUSTOMIZATION_URL)
                ?.name;
            if (string.IsNullOrEmpty(url))
            {
                return Observable.Empty<CustomizationData>();
            }
            return ObservableWWW.Get(url)
                .Select(JsonUtility.FromJson<DynamicCustomizationData>)
                .Select(data => data.GetPreferredCustomizationData())
                .Where(data => data != null);
        }

        private static IObservable<Texture2D> DownloadTexture(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return Observable.Empty<Texture2D>();
            }

            // Errors are logged and still propagate; Last takes the finished request before
            // reading its texture.
            return ObservableWWW.GetWWW(url).DoOnError(Debug.LogError).Last().Select(www => www.texture);
        }

        private static IObservable<bool> SetTexture(CustomizationItem customizationItem, Texture texture)
        {
            // Re-emits the texture once per frame until animator layer 0 is in Base Layer.Done,
            // then takes a single value so the polling stops.
            return Observable.Return(texture)
                .DelayFrame(1)
                .Repeat()
                .SkipWhile(_ => !customizationItem.Anim.GetCurrentAnimatorStateInfo(0).IsName(DoneState))
                .Take(1)
                .Select(t =>
                {
                    if (customizationItem != null)
                    {
                        GameObjectUtils.SetTexture(customizationItem, t);
                        customizationItem.Anim.SetBool(TransitionName, false);
                        return true;
                    }

                    return false;
                });
        }
    }
}
