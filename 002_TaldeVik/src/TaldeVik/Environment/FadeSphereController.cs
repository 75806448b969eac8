/*
 * The sphere around the viewer that hides the venue while an environment loads: FadeIn makes it
 * opaque, FadeOut clear. Each fade starts when it is subscribed to and emits once when it ends.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace TaldeVik.Environment
{
	public class FadeSphereController : MonoBehaviour
	{
		[SerializeField] private Renderer sphereRenderer = null;
		[SerializeField] private string fadeColorName = "_Color";
		[SerializeField] private float fadeDuration = 0.5f;

		public IObservable<Unit> FadeIn()
		{
			return Fade(1f);
		}

		public IObservable<Unit> FadeOut()
		{
			return Fade(0f);
		}

		private IObservable<Unit> Fade(float alpha)
		{
			return Observable.Defer(() =>
			{
				if (sphereRenderer == null)
				{
					return Observable.ReturnUnit();
				}

				var done = new Subject<Unit>();
				sphereRenderer.enabled = true;
				DOTween.ToAlpha(
						() => sphereRenderer.material.GetColor(fadeColorName),
						(color) => sphereRenderer.material.SetColor(fadeColorName, color),
						alpha,
						fadeDuration)
					.OnComplete(() =>
					{
						sphereRenderer.enabled = alpha > 0f;
						done.OnNext(Unit.Default);
						done.OnCompleted();
					});
				return done;
			});
		}
	}
}
