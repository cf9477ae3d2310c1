using UnityEngine;

namespace CYTATOR.Syverio.Tools
{
    /// <summary>
    /// Colours of the axes, as the editor draws them.
    /// </summary>
    public static class SyverioColor
    {
        public static readonly Color RightVectorColor = Color.red;
        public static readonly Color UpVectorColor = Color.green;
        public static readonly Color ForwardVectorColor = Color.blue;
    }
}
