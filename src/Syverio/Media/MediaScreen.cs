using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio.Common;

namespace CYTATOR.Syverio.Media
{
    /// <summary>
    /// MonoBehaviour acting as a proxy for a Mediaplayer's <see cref="RawImage"/> screen
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class MediaScreen : MonoBehaviour
    {
        /// <summary>
        /// The RawImage component where the video is displayed
        /// </summary>
        private RawImage Screen => GetComponent<RawImage>();

        /// <summary>
        /// <para>
        /// Sets up the <see cref="RawImage"/> screen to receive video feeds
        /// To be changed accordingly to the screen's material and component settings
        /// </para>
        /// <para>
        /// This will also reset previous and flip values, caused by the object pooling
        /// and to make sure the MB complies with the player settings (<see cref="MediaPlatform"/>)
        /// </para>
        /// </summary>
        private void OnEnable()
        {
            // Clears any texture left from an earlier use before the platform applies its current
            // settings.
            Screen.texture = null;
            // Exists is checked so enabling or disabling during scene teardown does not recreate
            // or touch a destroyed singleton.
            if (MonoBehaviourSingleton<MediaPlatform>.Exists)
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.SetUpScreen(Screen);
            }
        }

        /// <summary>
        /// <para>
        /// Sets up the <see cref="RawImage"/> screen back to its original state
        /// to make its texture layer transparent in respect to the scene layer.
        /// </para>
        /// To be changed accordingly to the screen's material and component settings
        /// </summary>
        private void OnDisable()
        {
            if (MonoBehaviourSingleton<MediaPlatform>.Exists)
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.ResetScreen(Screen);
            }
        }

        /// <summary>
        /// Sets the UV rect relative to the texture's width so the video is displayed mirrored
        /// </summary>
        public void FlipHorizontally()
        {
            var rect = Screen.uvRect;

            // Toggles between a normal rect (x 0, width 1) and a mirrored one (x 1, width -1); any
            // other x is treated as unmirrored and becomes mirrored.
            Screen.uvRect = rect.x == 1 
                    ? new Rect(0, rect.y, 1, rect.height) 
                    : new Rect(1, rect.y, -1, rect.height);
        }

        /// <summary>
        /// Sets the UV rect relative to the texture's height so the video is displayed mirrored
        /// </summary>
        public void FlipVertically()
        {
            var rect = Screen.uvRect;

            // Same toggle on the vertical axis, using y 1 with height -1 for the flipped state.
            Screen.uvRect = rect.y == 1
                    ? new Rect(rect.x, 0, rect.width, 1)
                    : new Rect(rect.x, 1, rect.width, -1);
        }
    }
}
