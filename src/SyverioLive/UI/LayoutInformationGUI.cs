/*
 * Shows a title, a clock and information about the take. It starts in the no-take state with a
 * live clock, then listens to the TakeManager. A loaded take freezes the clock on the take's date
 * and shows its name; unloading clears the name and restarts the clock.
 */
using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;

namespace CYTATOR.SyverioLive.UI
{
	public class LayoutInformationGUI : MonoBehaviour
	{
		#region Properties

		public bool DisplayClock
		{
			get { return m_Clock.enabled; }
			set { m_Clock.enabled = value; }
		}

		public string TitleText
		{
			get { return m_TitleText.text; }
			// The value goes through I18n.Tr, so the getter returns the translated text rather
			// than what was set.
			set { m_TitleText.text = I18n.Tr(value); }
		}

		#endregion Properties

		[SerializeField]
		private ClockGUI m_Clock;

		[SerializeField]
		private Text m_TitleText;

		[SerializeField]
		private Text m_InformationText;

		private void Start()
		{
			CloseTakeInformation();
			TakeManager manager = MonoBehaviourSingleton<TakeManager>.Instance;
			manager.OnTakeLoaded += OpenTakeInformation;
			manager.OnTakeUnloaded += CloseTakeInformation;
		}

		private void OpenTakeInformation(Syverio.Core.Take take)
		{
			m_Clock.SetFixedTime(take.StorageTake.Date);
			m_InformationText.text = take.StorageTake.Name;
		}

		private void CloseTakeInformation()
		{
			m_InformationText.text = string.Empty;
			// Re-enabling the clock undoes the freeze set by SetFixedTime.
			DisplayClock = true;
		}
	}
}
