using System.Collections.Generic;
using UnityEngine;

namespace CYTATOR.SyverioLive.Tools
{
    /// <summary>
    /// At Start, registers each configured renderer once with the highlight effect, each with its
    /// own colour and sorting type.
    /// </summary>
    public class OutlineController : MonoBehaviour
    {
        /// <summary>
        /// Outline post effect
        /// </summary>
        public HighlightsFX outlinePostEffect;
        
        /// <summary>
        /// A list description with a renderer, an override color and wich outline to draw
        /// </summary>
        public OutlineData[] outliners;

        private void Start()
        {
            foreach (OutlineData outliner in outliners)
            {
                // One single-renderer list per entry, so each entry can keep its own colour.
                outlinePostEffect.AddRenderers(new List<Renderer>() { outliner.renderer }, outliner.color, outliner.depthType);
            }
        }

        [System.Serializable]
        public class OutlineData
        {
            public Renderer renderer;
            public Color color = Color.white;
            public HighlightsFX.SortingType depthType;
        }
    }
}
