/*
 * Right panel that animates open and closed with a tween. Open activates and fills the panel, then
 * plays the tween forward. Close only plays it backward, and the base close, which deactivates the
 * panel and clears its content, runs when the tween returns to its start.
 */
using WhiteCat.Tween;
using UnityEngine;

using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.UI;

namespace CYTATOR.SyverioLive.UI
{
    [RequireComponent(typeof(Tweener))]
    [RequireComponent(typeof(TweenLayoutMinSize))]
    public class RightPanelController : AbstractPanelController
    {
        public Tweener RightPanelTweener
        {
            get { return GetComponent<Tweener>(); }
        }

        void Start()
        {
            RightPanelTweener.onBackToBeginning += base.Close;
        }

        public override void Open(Transform transform)
        {
            base.Open(transform);
            RightPanelTweener.isForward = true;
            RightPanelTweener.enabled = true;
        }

        public override void Close()
        {
            // Close only starts the tween back; Opened stays true until it reaches the start.
            RightPanelTweener.isForward = false;
            RightPanelTweener.enabled = true;
        }

        public void DestroyRightPanel()
        {
            // Snaps the tween to its start and closes at once, skipping the animation.
            RightPanelTweener.normalizedTime = 0;
            base.Close();
        }
    }
}
