/*
 * A texture handed out by URLImageRepository; disposing it tells the repository the holder no
 * longer uses it.
 */
using System;
using UnityEngine;

namespace TaldeVik.Core
{
	public interface ITextureReference : IDisposable
	{
		Texture2D Texture { get; }
	}
}
