/*
 * Abstract frame source for the graph: its properties describe the texture's size, flip and
 * rotation, and Play is a coroutine.
 */
using Mediapipe.Unity;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
	public abstract class ImageSource : MonoBehaviour
	{
		public abstract int TextureWidth { get; }
		public abstract int TextureHeight { get; }
		public abstract bool IsVerticallyFlipped { get; }
		public abstract RotationAngle ImageRotation { get; }

		public abstract System.Collections.IEnumerator Play();

		public abstract Texture GetCurrentTexture();
	}
}
