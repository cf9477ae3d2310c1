/*
 * Take list item that checks for the take's landmarks .bin file before replaying a take tracked
 * with either of two landmark-based tracking systems. When that file does not exist, the user may
 * generate it. The focused tracker is switched and the avatar's VideoSource processes the take's
 * video. When the source reports the take created, the tracker is switched again and the replay
 * starts through TakeManager.
 */
using CYTATOR.Syverio;
using CYTATOR.Syverio.UI;
using System;
using UnityEngine;
using System.IO;
using CYTATOR.Syverio.Core;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive.Mediapipe;
using CYTATOR.Syverio.Tracker;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.UI.Popups;

namespace CYTATOR.SyverioLive.UI
{
    public class SyverioLiveTakeItem : TakeItem
    {
        // For imported takes, analyses the video and creates the take data if necessary
        VideoSource m_ImportedSource;

        protected override void StartReplay()
        {
            IMocap mocap = MonoBehaviourSingleton<AbstractTakeStorage>.Instance.GetMocap(Take.ID);

            // Tracking is compared with the two enum names as strings, so a take whose Tracking
            // matches neither name, or whose landmarks file already exists, replays straight away.
            if ((mocap.Tracking == TrackingSystem.MEDIAPIPE_BLAZEPOSE.ToString()
                || mocap.Tracking == TrackingSystem.MEDIAPIPE_HOLISTIC.ToString())
                && !File.Exists(Take.TakeFile(Take.GenerateTakeFileName(HolisticReplayer.LANDMARKS_FILE, "bin"))))
            {
                PopupManager.OpenComplexMessageBox(I18n.Tr(
                        "Do you want to generate the 2D avatar?{0}It will take some time.",
                        Environment.NewLine),
                    I18n.Tr("Yes"), I18n.Tr("Cancel"), I18n.Tr("No"),
                (popup) =>
                {
                    // A result of true generates the data, null replays without the 2D avatar, and
                    // any other result does nothing, so the take is not replayed.
                    if (popup.ComplexValidated == true)
                    {
                        SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
                        MonoBehaviourSingleton<TrackingManager>.Instance.LoadFocusedTracker(TrackingSystem.MEDIAPIPE_HOLISTIC);
                        m_ImportedSource = avatar.GetComponent<VideoSource>();
                        m_ImportedSource.SetupVideoPlayer(Take.TakeFile(MonoBehaviourSingleton<AbstractTakeStorage>.Instance.GetVideo(Take.ID).Filename), Take);
                        m_ImportedSource.OnTakeCreated += TakeCreated;
                    }
                    else if (popup.ComplexValidated == null)
                    {
                        base.StartReplay();
                    }
                });
            }
            else
            {
                base.StartReplay();
            }
        }

        void TakeCreated()
        {
            // Unsubscribed first, so a later creation event does not start this take's replay
            // again.
            m_ImportedSource.OnTakeCreated -= TakeCreated;
            MonoBehaviourSingleton<TrackingManager>.Instance.LoadFocusedTracker(TrackingSystem.KINECT);
            MonoBehaviourSingleton<TakeManager>.Instance.StartReplay(Take.ID);
        }
    }
}
