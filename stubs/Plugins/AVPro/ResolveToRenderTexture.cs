// Stand-in of AVPro Video's ResolveToRenderTexture (RenderHeads.Media.AVProVideo): copies the player's frame into a RenderTexture every frame.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class ResolveToRenderTexture : MonoBehaviour
    {
        [SerializeField]
        private MediaPlayer m_MediaPlayer;

        /// <summary>The player resolved; the one on this GameObject when none is set.</summary>
        public MediaPlayer MediaPlayer
        {
            get => m_MediaPlayer != null ? m_MediaPlayer : m_MediaPlayer = GetComponent<MediaPlayer>();
            set => m_MediaPlayer = value;
        }

        public RenderTexture TargetTexture { get; private set; }

        public void Resolve()
        {
            Texture2D frame = MediaPlayer != null ? MediaPlayer.Frame : null;
            if (frame == null)
                return;
            if (TargetTexture == null || TargetTexture.width != frame.width || TargetTexture.height != frame.height)
                TargetTexture = new RenderTexture(frame.width, frame.height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(frame, TargetTexture);
        }

        private void LateUpdate() => Resolve();
    }
}
