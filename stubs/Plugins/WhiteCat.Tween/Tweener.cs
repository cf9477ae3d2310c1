// Stand-in of the WhiteCat Tween plugin's Tweener: a normalised time that runs 0 to 1 (or back) over duration seconds while enabled.
using System;
using UnityEngine;

namespace WhiteCat.Tween
{
    /// <summary>
    /// While enabled, normalizedTime moves towards 1 (isForward) or 0 by Time.deltaTime / duration; on reaching it the
    /// tweener raises onArriveAtEnding or onBackToBeginning and disables itself. Enabled while already at the end it
    /// heads for, it turns round first, so enabling it again plays it back.
    /// </summary>
    public class Tweener : MonoBehaviour
    {
        public float duration = 0.3f;
        public bool isForward = true;
        public float normalizedTime;

        public event Action onArriveAtEnding;
        public event Action onBackToBeginning;

        public void ReverseDirection() => isForward = !isForward;

        /// <summary>Turns the direction round and plays.</summary>
        public void Toggle()
        {
            ReverseDirection();
            enabled = true;
        }

        private bool AtTarget => isForward ? normalizedTime >= 1f : normalizedTime <= 0f;

        private void OnEnable()
        {
            if (AtTarget) ReverseDirection();
        }

        private void Update()
        {
            float step = duration > 0f ? Time.deltaTime / duration : 1f;
            normalizedTime = Mathf.Clamp01(normalizedTime + (isForward ? step : -step));
            if (!AtTarget) return;

            enabled = false;
            if (isForward) onArriveAtEnding?.Invoke();
            else onBackToBeginning?.Invoke();
        }
    }
}
