/*
 * Drives one button that toggles take recording. A click stops a recording under way, or else runs
 * the start action, which by default asks the take manager to start recording. The label follows
 * the recorder's start and stop events, switching between RECORD and STOP.
 */
using System;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// The record button: it starts a take recording (or does what SetStartRecordBehavior set), or stops the
    /// recording under way.
    /// </summary>
    public class RecorderGUI : MonoBehaviour
    {
        [SerializeField]
        private Button m_RecordButton;

        /// <summary>
        /// Replaced by SetStartRecordBehavior; stopping always goes through
        /// TakeManager.StopRecording.
        /// </summary>
        private Action m_StartRecord = () => MonoBehaviourSingleton<TakeManager>.Instance.StartRecording();

        private static TakeManager TakeManager => MonoBehaviourSingleton<TakeManager>.Instance;

        public void SetStartRecordBehavior(Action startRecord)
        {
            m_StartRecord = startRecord;
        }

        private void Start()
        {
            m_RecordButton.onClick.AddListener(OnRecordClicked);
            TakeManager.Recorder.OnRecordStarted += ShowState;
            TakeManager.Recorder.OnRecordStopped += ShowState;
            // Sets the label once at start, since no event has fired yet.
            ShowState();
        }

        private void OnDestroy()
        {
            // The take manager may already be gone; its events are then left as they are.
            if (!MonoBehaviourSingleton<TakeManager>.Exists) return;
            TakeManager.Recorder.OnRecordStarted -= ShowState;
            TakeManager.Recorder.OnRecordStopped -= ShowState;
        }

        private void OnRecordClicked()
        {
            if (TakeManager.Recorder.Recording)
                TakeManager.StopRecording();
            else
                m_StartRecord();
        }

        private void ShowState()
        {
            m_RecordButton.GetComponentInChildren<Text>().text = I18n.Tr(TakeManager.Recorder.Recording ? "STOP" : "RECORD");
        }
    }
}
