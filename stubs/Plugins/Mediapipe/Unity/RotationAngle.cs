// Stand-in of the MediaPipe plugin's RotationAngle and image coordinate helper (Mediapipe.Unity).
namespace Mediapipe.Unity
{
    public enum RotationAngle
    {
        Rotation0 = 0,
        Rotation90 = 90,
        Rotation180 = 180,
        Rotation270 = 270,
    }

    public static class RotationAngleExtension
    {
        public static RotationAngle Add(this RotationAngle rotationAngle, RotationAngle angle) => (RotationAngle)(((int)rotationAngle + (int)angle) % 360);

        public static RotationAngle Reverse(this RotationAngle rotationAngle) => (RotationAngle)((360 - (int)rotationAngle) % 360);

        /// <summary>Whether the turn swaps width and height (90 or 270 degrees).</summary>
        public static bool IsInverted(this RotationAngle rotationAngle) => rotationAngle == RotationAngle.Rotation90 || rotationAngle == RotationAngle.Rotation270;
    }
}

namespace Mediapipe.Unity.CoordinateSystem
{
    public static class ImageCoordinate
    {
        /// <summary>
        /// Where a point (x right, y down, 0..1) of an image lands once the image is turned counter-clockwise by
        /// <paramref name="rotation"/> and then flipped.
        /// </summary>
        public static (float x, float y) Transform(float x, float y, RotationAngle rotation, bool flipHorizontally, bool flipVertically)
        {
            for (var angle = (int)rotation; angle > 0; angle -= 90)
            {
                (x, y) = (y, 1 - x);
            }
            return (flipHorizontally ? 1 - x : x, flipVertically ? 1 - y : y);
        }
    }
}
