/*
 * Controls the take manager's replayer: the button toggles play and pause, and the jump bar seeks.
 * Each frame refreshes the button label and the time and duration text.
 */
using System;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Playback;
using CYTATOR.Syverio.Record;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// Replay controls of the opened take: play/pause, the time, and the jump bar seeking where it is clicked.
    /// </summary>
    public class ReplayerGUI : MonoBehaviour
    {
        [SerializeField]
        private Button m_PlayPauseButton;

        [SerializeField]
        private Text m_TimeText;

        [SerializeField]
        private VideoJumpBar m_JumpBar;

        private static TakeReplayer Replayer => MonoBehaviourSingleton<TakeManager>.Instance.Replayer;

        private void Start()
        {
            m_PlayPauseButton.onClick.AddListener(PlayPause);
            m_JumpBar.OnJumpBarClicked += Replayer.Seek;
        }

        private void Update()
        {
            // The label is recomputed every frame, so it also follows play state changed
            // elsewhere.
            m_PlayPauseButton.GetComponentInChildren<Text>().text = I18n.Tr(Replayer.Playing ? "PAUSE" : "PLAY");
            // Time and Duration are read as seconds; for example, 75 and 120 become TimeSpans of
            // 1:15 and 2:00 before formatting.
            m_TimeText.text = $"{TimeSpan.FromSeconds(Replayer.Time).ToFormattedString()} / {TimeSpan.FromSeconds(Replayer.Duration).ToFormattedString()}";
        }

        private void PlayPause()
        {
            if (Replayer.Playing)
                Replayer.Pause();
            else
                Replayer.Play();
        }
    }
}
