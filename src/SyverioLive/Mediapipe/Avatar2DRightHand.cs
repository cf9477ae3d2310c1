/*
 * Draws the right hand from the right-hand landmarks, hiding it when they are absent, and colors
 * the whole hand with the right lower arm's color.
 */
using CYTATOR.Syverio.Ergo;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class Avatar2DRightHand : Avatar2DHand
    {
        public override void Draw(Landmarks landmarks, float lineWidth)
        {
            if (landmarks.RightHandLandmarks == null)
            {
                Hide();
                return;
            }

            base.Draw(landmarks, lineWidth);
            Draw(landmarks.RightHandLandmarks);
        }

        public override void UpdateColors(AvatarColorLevels colorLevels)
        {
            UpdateColors(colorLevels.GetBoneColor(ColoredBone.RightLowerArm));
        }
    }
}
