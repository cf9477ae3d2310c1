/*
 * Unity component that builds video players: each call wraps this object's media player and
 * render-texture resolver in a new AVProVideoPlayerAdapter.
 */
using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Infra;
using RenderHeads.Media.AVProVideo;

namespace CYTATOR.SyverioLive.Media
{
    [RequireComponent(typeof(MediaPlayer))]
    [RequireComponent(typeof(ResolveToRenderTexture))]
    public class AVProVideoPlayerFactory : AbstractVideoPlayerFactory
    {
        /// <summary>
        /// Looked up on each access; RequireComponent keeps both components present on this object.
        /// </summary>
        private MediaPlayer AVProPlayer => GetComponent<MediaPlayer>();
        private ResolveToRenderTexture AVProRenderTexture => GetComponent<ResolveToRenderTexture>(); 

        public override AbstractPlayer CreateVideoPlayer(RawImage screen, AudioSource audioSource, string videoPath)
        {
            // Each adapter shares this one MediaPlayer, so creating a new player reopens the same
            // component with another file.
            return new AVProVideoPlayerAdapter(screen, audioSource, videoPath, AVProPlayer, AVProRenderTexture);
        }
    }
}
