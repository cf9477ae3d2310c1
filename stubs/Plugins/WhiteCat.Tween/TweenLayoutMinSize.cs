// Stand-in of the WhiteCat Tween plugin's TweenLayoutMinSize: the LayoutElement's minimum size follows the Tweener.
using UnityEngine;
using UnityEngine.UI;

namespace WhiteCat.Tween
{
    /// <summary>Sets LayoutElement.minWidth/minHeight between from (time 0) and to (time 1); -1 in both leaves that side unset.</summary>
    [RequireComponent(typeof(Tweener))]
    [RequireComponent(typeof(LayoutElement))]
    public class TweenLayoutMinSize : MonoBehaviour
    {
        public Vector2 from = new Vector2(-1, -1);
        public Vector2 to = new Vector2(-1, -1);

        private void LateUpdate()
        {
            Vector2 size = Vector2.Lerp(from, to, GetComponent<Tweener>().normalizedTime);
            var layout = GetComponent<LayoutElement>();
            layout.minWidth = size.x;
            layout.minHeight = size.y;
        }
    }
}
