/*
 * Draws the left hand from the left-hand landmarks, hiding it when they are absent, and colors the
 * whole hand with the left lower arm's color.
 */
using CYTATOR.Syverio.Ergo;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class Avatar2DLeftHand : Avatar2DHand
    {
        public override void Draw(Landmarks landmarks, float lineWidth)
        {
            if (landmarks.LeftHandLandmarks == null)
            {
                Hide();
                return;
            }

            base.Draw(landmarks, lineWidth);
            Draw(landmarks.LeftHandLandmarks);
        }

        public override void UpdateColors(AvatarColorLevels colorLevels)
        {
            UpdateColors(colorLevels.GetBoneColor(ColoredBone.LeftLowerArm));
        }
    }
}
