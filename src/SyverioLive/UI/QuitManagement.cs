/*
 * Guards application quit against unsaved take data. At load it subscribes to
 * Application.wantsToQuit. When the TakeManager is dirty, quitting is cancelled and a Yes/No box
 * asks whether to save. Either answer then quits for real, saving first on Yes.
 */
using UnityEngine;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.UI.Popups.MessageBox;

namespace CYTATOR.SyverioLive.UI
{
	public static class QuitManagement
	{
		#region quit

		private static bool WantsToQuit()
		{
			if (MonoBehaviourSingleton<TakeManager>.Instance.IsDirty)
			{
				// Open message box to ask user if he wants to save the unsaved take information
				PopupManager.OpenMessageBox(I18n.Tr("Do you want to save the take configuration ?"),
				                            popup =>
				                            {
					                            if (popup.Validated) MonoBehaviourSingleton<TakeManager>.Instance.SaveTakeData();
					                            Quit();
				                            },
				                            PopupType.Info,
				                            I18n.Tr("Yes"),
				                            I18n.Tr("No"));

				// False cancels this quit request; the popup callback quits later.
				return false;
			}

			return true;
		}

		private static void Quit()
		{
			// Unsubscribing first keeps WantsToQuit from cancelling this second quit.
			Application.wantsToQuit -= WantsToQuit;
			Application.Quit();
		}

		#endregion quit

		#region set-up

		/// <summary>
		/// Runs once when the game loads, without needing any object in the scene.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		private static void SetUpQuitEvent()
		{
			Application.wantsToQuit += WantsToQuit;
		}

		#endregion set-up
	}
}
