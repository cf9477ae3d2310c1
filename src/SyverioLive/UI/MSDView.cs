/*
 * Builds the dashboard timeline when this view begins to display and destroys it when the view
 * ends. Both steps are skipped if no ApplicationView singleton exists.
 */
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	public class MSDView : AbstractView
	{
		protected override void BeginDisplay()
		{
			if (MonoBehaviourSingleton<ApplicationView>.Exists)
			{
				MonoBehaviourSingleton<ApplicationView>.Instance.GenerateDashboardTimeline();
			}
		}

		protected override void EndDisplay()
		{
			if (MonoBehaviourSingleton<ApplicationView>.Exists)
			{
				MonoBehaviourSingleton<ApplicationView>.Instance.DestroyDashboardTimeline();
			}
		}
	}
}
