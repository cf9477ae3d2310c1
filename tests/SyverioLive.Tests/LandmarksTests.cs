using System;
using System.IO;
using CYTATOR.Syverio.IO;
using CYTATOR.SyverioLive.Mediapipe;
using UnityEngine;
using Xunit;

namespace SyverioLive.Tests
{
    public class LandmarksTests
    {
        [Fact]
        public void LandmarksAreMirroredInXAndScaledToTheScreenAndMissingPartsStayNull()
        {
            var landmarks = new Landmarks(
                new[] { new Vector3(0.25f, 0.5f, 0.9f), new Vector3(-0.5f, 1f, 0f) },
                null,
                new[] { new Vector3(1f, 0f, 3f) },
                new Vector2(640f, 480f));

            Assert.Equal(new[] { new Vector2(-160f, 240f), new Vector2(320f, 480f) }, landmarks.PoseLandmarks);
            Assert.Null(landmarks.LeftHandLandmarks);
            Assert.Equal(new[] { new Vector2(-640f, 0f) }, landmarks.RightHandLandmarks);
        }

        [Fact]
        public void LandmarksFileKeepsEveryFrameInPlaceWithItsValues()
        {
            using var env = new TestEnv();
            var pose = new[] { new[] { new Vector3(0.1f, -0.2f, 0.3f), new Vector3(1f, 2f, 3f) }, new[] { new Vector3(4f, 5f, -6f), Vector3.zero } };
            var left = new[] { new Vector3[0], new[] { new Vector3(7f, 8f, 9f) } };
            var right = new[] { new[] { new Vector3(-1f, -2f, -3f) }, new Vector3[0] };
            string path = Path.Combine(env.Folder, "Landmarks.bin");

            Serializer.Serialize(new LandmarksArraySerializable(pose, left, right), path);
            var read = Serializer.Deserialize<LandmarksArraySerializable>(path);

            Assert.Equal(pose, Frames(read.poseLandmarksContainers));
            Assert.Equal(left, Frames(read.leftHandLandmarksContainers));
            Assert.Equal(right, Frames(read.rightHandLandmarksContainers));
        }

        // A frame with no hand may come back without an array (as HolisticReplayer allows): read as empty.
        static Vector3[][] Frames(LandmarksSerializable[] containers) =>
            Array.ConvertAll(containers, c => c.landmarks == null ? new Vector3[0] : c.ToVector3Landmarks());
    }
}
