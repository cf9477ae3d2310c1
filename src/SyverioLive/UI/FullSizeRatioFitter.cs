/*
 * Each time it is enabled, envelopes the parent using the current texture ratio.
 */
namespace CYTATOR.SyverioLive.UI
{
	public class FullSizeRatioFitter : AbstractRatioFitter
	{
		private void OnEnable() { UpdateFitter(fullSize, Ratio); }
	}
}
