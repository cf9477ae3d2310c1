// Stand-in of Unity's LayoutElement (UnityEngine.UI): holds the sizes a layout would read (no layout groups here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
    }
}
