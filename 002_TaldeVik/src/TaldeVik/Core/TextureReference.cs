/*
 * Wraps a texture so that Dispose notifies subscribers through disposedStream and then drops the
 * texture.
 */
using UniRx;
using UnityEngine;

#pragma warning disable CS1591

namespace TaldeVik.Core
{
	public class TextureReference : ITextureReference
	{
		private Texture2D texture;

		public Subject<Unit> disposedStream = new Subject<Unit>();

		public TextureReference(Texture2D texture)
		{
			this.texture = texture;
		}

		public void Dispose()
		{
			// Subscribers are notified before the subject is disposed, so a listener can release
			// shared resources while Texture already returns null.
			disposedStream.OnNext(Unit.Default);
			disposedStream.Dispose();

			texture = null;
		}

		public Texture2D Texture => texture;
	}
}

#pragma warning restore CS1591
