/*
 * Keeps a sibling Text showing the current time every frame, until SetFixedTime freezes it on a
 * given time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	[RequireComponent(typeof(Text))]
	public class ClockGUI : MonoBehaviour
	{
		private Text m_ClockText;

		private void Start() { m_ClockText = GetComponent<Text>(); }

		private void Update() { m_ClockText.text = DateTime.Now.ToFormatedString(); }

		public void SetFixedTime(DateTime time)
		{
			// Disabling stops Update from overwriting the fixed time; re-enabling resumes the live
			// clock.
			enabled = false;

			m_ClockText.text = time.ToFormatedString();
		}
	}
}
