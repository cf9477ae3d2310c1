using System.Linq;
using CYTATOR.SyverioLive.Tools;
using UnityEngine;
using Xunit;

namespace SyverioLive.Tests
{
    public class OutlineTests
    {
        static Material Named(string name) => new Material(Shader.Find("Standard")) { name = name };

        [Fact]
        public void OutlineMaterialIsAppendedOnceAndSplicedOutKeepingTheOtherMaterialsInOrder()
        {
            using var env = new TestEnv();
            var outline = new GameObject("Outline").AddComponent<Outline>();
            var box = new GameObject("Box");
            var renderer = box.AddComponent<MeshRenderer>();
            Material a = Named("A"), b = Named("B");
            renderer.sharedMaterials = new[] { a, b };

            Assert.True(outline.AddOutlineOnObject(box));
            Assert.False(outline.AddOutlineOnObject(box));
            Assert.Equal(new[] { "A", "B", "CustomOutlineMaterial" }, renderer.sharedMaterials.Select(m => m.name));

            // Another material appended after the outline: the outline is cut out of the middle.
            renderer.sharedMaterials = new[] { a, renderer.sharedMaterials[2], b };
            Assert.True(outline.RemoveOutlineOnObject(box));
            Assert.Equal(new[] { a, b }, renderer.sharedMaterials);
            Assert.False(outline.RemoveOutlineOnObject(box));
        }

        [Fact]
        public void OutlineWidthAndCornerAdjustAreClampedToTheirRanges()
        {
            using var env = new TestEnv();
            var outline = new GameObject("Outline").AddComponent<Outline>();
            var box = new GameObject("Box");
            var renderer = box.AddComponent<MeshRenderer>();
            outline.AddOutlineOnObject(box);
            Material material = renderer.sharedMaterials.Last();
            int width = Shader.PropertyToID("g_flOutlineWidth"), corner = Shader.PropertyToID("g_flCornerAdjust");

            outline.SetWidth(-1f);
            Assert.Equal(Outline.MIN_WIDTH, material.GetFloat(width));
            outline.SetWidth(0.5f);
            Assert.Equal(Outline.MAX_WIDTH, material.GetFloat(width));
            outline.SetWidth(0.01f);
            Assert.Equal(0.01f, material.GetFloat(width));

            outline.SetCornerAdjust(-1f);
            Assert.Equal(Outline.MIN_ADJUST, material.GetFloat(corner));
            outline.SetCornerAdjust(5f);
            Assert.Equal(Outline.MAX_ADJUST, material.GetFloat(corner));
            outline.SetCornerAdjust(1.5f);
            Assert.Equal(1.5f, material.GetFloat(corner));
        }
    }
}
