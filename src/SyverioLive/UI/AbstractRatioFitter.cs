/*
 * Base for components that drive a sibling AspectRatioFitter from the width-to-height ratio of the
 * RawImage's texture. Subclasses call UpdateFitter with one of the two protected modes and a
 * ratio. Disabling the component sets the fitter to no fitting at 16:9.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	[RequireComponent(typeof(RawImage))]
	[RequireComponent(typeof(AspectRatioFitter))]
	public abstract class AbstractRatioFitter : MonoBehaviour
	{
		#region Fields

		protected float Ratio
		{
			get
			{
				Texture texture = GetComponent<RawImage>().mainTexture;
				// A 1920x1080 texture gives 1920/1080 ≈ 1.78; with no texture the 16:9 default is
				// used.
				return texture == null ? DEFAULT_RATIO : (float)texture.width / texture.height;
			}
		}

		protected AspectRatioFitter Fitter => GetComponent<AspectRatioFitter>();

		#endregion Fields

		#region monoBehaviourfunctions

		/// <summary>
		/// With mode None, the layout stops following any ratio while this component is off.
		/// </summary>
		private void OnDisable() { UpdateFitter(AspectRatioFitter.AspectMode.None, DEFAULT_RATIO); }

		#endregion monoBehaviourfunctions

		#region Fitter

		private const float DEFAULT_RATIO = 16f / 9f;

		protected void UpdateFitter(AspectRatioFitter.AspectMode aspect, float ratio)
		{
			Fitter.aspectMode = aspect;
			Fitter.aspectRatio = ratio;
		}

		#endregion Fitter

		#region protected

		protected readonly AspectRatioFitter.AspectMode fullSize    = AspectRatioFitter.AspectMode.EnvelopeParent;
		protected readonly AspectRatioFitter.AspectMode croppedSize = AspectRatioFitter.AspectMode.FitInParent;

		#endregion protected
	}
}
