/*
 * Builds the UI rig for a content item. It looks up asset bundle metadata, derives a rig path from
 * the first entry's sport and type, creates the rig through the injected factory under this
 * object, and spawns a pin object for each rig pin. Only one rig exists at a time; Load and Clear
 * destroy the previous one.
 */
using System;
using System.Linq;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Utils;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
    public class UiProvider : MonoBehaviour
    {
		[Inject]
        IAssetBundleRepository assetBundleRepository;

		[Inject]
        POVStadiumView.Factory rigFactory;

		[Inject]
        Environment.Factories.UiPinFactory uiPinFactory;

		POVStadiumView currentRig;

		public IObservable<Unit> Load(string contentId, string videoContentId)
		{
			// Clearing happens immediately at call time, before the lookup runs, so the old rig is
			// gone even if no new one gets built.
			Clear();

			return assetBundleRepository
				.FindForContent(new DictionaryKeySpec(contentId, videoContentId))
				.Do(metas =>
				{
					var sport = metas.FirstOrDefault()?.sport.ToLower();
                    var type = metas.FirstOrDefault()?.type.ToLower();

					// Without both values no rig is created, yet the stream still emits a Unit.
					if(string.IsNullOrEmpty(sport) || string.IsNullOrEmpty(type))
					{
						return;
					}

					//fetch model

					UiSource uiSource = new UiSource(){ RigPath = $"Suite_Rigs/{sport}_{type}"};
					// The path for sport "Soccer" and type "Live" would be
					// "Suite_Rigs/soccer_live", since both are lowercased.
					currentRig = rigFactory.Create(uiSource);
					currentRig.transform.SetParent(transform);
                    currentRig.transform.Reset();

					foreach(var uiPin in currentRig.uiPins)
					{
						// Each pin is created inside its own try, so one failing pin is logged
						// against its pin object and the rest are still built.
						try
                        {
                            GameObject p = uiPinFactory.Create(uiPin);
							p.transform.parent = currentRig.transform;
						}
                        catch (Exception e)
                        {
                            Debug.LogException(e, uiPin.pin);
                        }
					}
				})
				.Select(_ => Unit.Default);
		}

		public void ActivateCurrent(bool isActive)
		{
			if(currentRig)
			{
				currentRig.gameObject.SetActive(isActive);
			}
		}

		public void Clear()
		{
			// The Unity null check also treats a destroyed rig as absent.
			if(currentRig)
			{
				Destroy(currentRig.gameObject);
			}

			currentRig = null;
		}
	}
}
