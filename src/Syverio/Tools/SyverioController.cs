using UnityEngine;

namespace CYTATOR.Syverio.Tools
{
    public static class SyverioController
    {
        /// <summary>
        /// True once the application has begun to quit, so objects destroyed then can skip their
        /// clean-up.
        /// </summary>
        public static bool ApplicationQuitting { get; private set; }

        [RuntimeInitializeOnLoadMethod]
        private static void Initialize()
        {
            ApplicationQuitting = false;
            Application.quitting += () => ApplicationQuitting = true;
        }
    }
}
