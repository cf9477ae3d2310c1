// Stand-in of the WhiteCat Tween plugin's TweenLayoutMinSize: the panel's minimum layout size follows the Tweener.
using UnityEngine;

namespace WhiteCat.Tween
{
    /// <summary>
    /// The engine stand-in has no layout pass, so the minimum size is the RectTransform's size (sizeDelta):
    /// from at normalised time 0, to at 1. A side whose from and to are both negative is left alone.
    /// </summary>
    [RequireComponent(typeof(Tweener))]
    [RequireComponent(typeof(RectTransform))]
    public class TweenLayoutMinSize : MonoBehaviour
    {
        public Vector2 from = new Vector2(-1, -1);
        public Vector2 to = new Vector2(-1, -1);

        private void LateUpdate()
        {
            Vector2 size = Vector2.Lerp(from, to, GetComponent<Tweener>().normalizedTime);
            var rect = GetComponent<RectTransform>();
            Vector2 sizeDelta = rect.sizeDelta;
            if (from.x >= 0 || to.x >= 0) sizeDelta.x = size.x;
            if (from.y >= 0 || to.y >= 0) sizeDelta.y = size.y;
            rect.sizeDelta = sizeDelta;
        }
    }
}
