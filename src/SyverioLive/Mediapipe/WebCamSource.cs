/*
 * Supplies MediaPipe with frames from the WebCamTexture already owned by the MediaPlatform's
 * WebcamPlayer, instead of opening a camera itself. Play takes that texture and waits for it to
 * report a usable size. The size, flip and rotation properties all read from the current texture.
 */
using System;
using System.Collections;
using System.Linq;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Common;
using UnityEngine;
using Mediapipe.Unity;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class WebCamSource : ImageSource
    {
        WebCamTexture m_WebCamTexture;
        WebCamTexture WebCamTexture
        {
            get => m_WebCamTexture;
            // The previous texture is stopped before being replaced, so the old camera does not
            // keep running.
            set
            {
                if (m_WebCamTexture != null)
                {
                    m_WebCamTexture.Stop();
                }
                m_WebCamTexture = value;
            }
        }

        public override int TextureWidth => WebCamTexture.width;

        public override int TextureHeight => WebCamTexture.height;

        public override bool IsVerticallyFlipped => WebCamTexture.videoVerticallyMirrored;

        public override RotationAngle ImageRotation => (RotationAngle)WebCamTexture.videoRotationAngle;

        public override IEnumerator Play()
        {
            if (LoadCamera())
            {
                yield return WaitForWebCamTexture();
            }
        }

        public override Texture GetCurrentTexture()
        {
            return WebCamTexture;
        }

        bool LoadCamera()
        {
            AbstractPlayer videoPlayer = MonoBehaviourSingleton<MediaPlatform>.Instance.Player;
            if (videoPlayer is WebcamPlayer webcamPlayer)
            {
                // First throws InvalidOperationException when no device has the player's device
                // name, so Play fails before the texture is taken.
                WebCamTexture.devices.First(device => device.name == webcamPlayer.WebCamTexture.deviceName);

                WebCamTexture = webcamPlayer.WebCamTexture;
                return true;
            }
            Debug.LogError("Wrong player is loaded in the MediaPlatform.");
            return false;
        }

        IEnumerator WaitForWebCamTexture()
        {
            int count = 0;
            // WaitUntil checks the predicate once per frame, and count grows on each check. The
            // wait therefore ends after about 2000 frames, or sooner once the width exceeds 16. A
            // width still at or below 16 then throws TimeoutException.
            yield return new WaitUntil(() => count++ > 2000 || WebCamTexture.width > 16);

            if (WebCamTexture.width <= 16)
            {
                throw new TimeoutException("Failed to start WebCam");
            }
        }
    }
}
