using System.Collections.Generic;

using UnityEngine;

namespace CYTATOR.SyverioLive.Tools
{

    /// <summary>
    /// Outlines objects in two ways: by appending the outline material to a renderer's shared
    /// materials, or by adding a child object that carries the mesh and the outline material.
    /// </summary>
    public class Outline : MonoBehaviour
    {
        /// <summary>
        /// A hashset of all the renderer with outline
        /// </summary>
        private HashSet<Renderer> outlinedRenderers;
        
        /// <summary>
        /// A material for the contour
        /// </summary>
        private static Material outlineMaterial;
        
        /// <summary>
        /// Value to control the size min of the outline
        /// </summary>
        public const float MIN_WIDTH = 0.001f;
        
        /// <summary>
        /// Value to control the size max of the outline
        /// </summary>
        public const float MAX_WIDTH = 0.03f;
        
        /// <summary>
        /// Value to control the angle min between the different arte
        /// </summary>
        public const float MIN_ADJUST = 0f;
        
        /// <summary>
        /// Value to control the angle max between the different arte
        /// </summary>
        public const float MAX_ADJUST = 2f;
        
        /// <summary>
        /// The name of the suffix of the outline
        /// </summary>
        private const string OUTLINE_NAME_SUFFIX = " [outline]";
        
        /// <summary>
        /// The name of the custom material on the outline
        /// </summary>
        private const string OUTLINE_MATERIAL_NAME = "CustomOutlineMaterial";

        private void Awake()
        {
            // The material is static and reloaded in every instance's Awake. Its name is set so
            // RemoveMaterial can find it by name.
            outlineMaterial = Resources.Load<Material>(OUTLINE_MATERIAL_NAME);
            outlineMaterial.name = OUTLINE_MATERIAL_NAME;
            outlinedRenderers = new HashSet<Renderer>();
        }

        /// <summary>
        /// Method to add an outline from a game object
        /// </summary>
        /// <param name="gameObject"></param>
        public bool AddOutlineOnObject(GameObject gameObject)
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();

            // The set stops the material from being appended twice to the same renderer.
            if (renderer && renderer.enabled && !outlinedRenderers.Contains(renderer))
            {
                AddMaterial(renderer);
                outlinedRenderers.Add(renderer);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Method to add an outline from a game object
        /// </summary>
        /// <param name="gameObject">The gameObject wich is on the scene</param>
        /// <param name="layer">An optionnal name layer of the outline</param>
        public bool AddOutline(GameObject gameObject, string layer = null)
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();

            if (renderer && renderer.enabled && meshFilter && !outlinedRenderers.Contains(renderer))
            {
                // The suffix lets RemoveOutline find this child by name. worldPositionStays false
                // keeps it on the parent's local pose.
                GameObject outlineGo = new GameObject(gameObject.name + OUTLINE_NAME_SUFFIX);
                outlineGo.transform.SetParent(gameObject.transform, false);

                // Reading .mesh gives the source object its own mesh instance, which the child
                // then shares.
                outlineGo.AddComponent<MeshFilter>().sharedMesh = meshFilter.mesh;
                outlineGo.AddComponent<MeshRenderer>().sharedMaterial = outlineMaterial;

                if (!string.IsNullOrEmpty(layer))
                {
                    outlineGo.layer = LayerMask.NameToLayer(layer);
                }

                outlinedRenderers.Add(renderer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method to remove an outline from a game object
        /// </summary>
        /// <param name="gameObject"></param>
        public bool RemoveOutlineOnObject(GameObject gameObject)
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();
            if (renderer && outlinedRenderers.Contains(renderer) && RemoveMaterial(renderer))
            {
                outlinedRenderers.Remove(renderer);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Method to remove an outline from a game object
        /// </summary>
        /// <param name="gameObject"></param>
        public bool RemoveOutline(GameObject gameObject)
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();
            GameObject outlineGameObject;

            if (renderer &&
                gameObject.GetComponent<MeshFilter>() &&
                outlinedRenderers.Contains(renderer))
            {

                // Only an outline child is destroyed here. If there is none, the fallback below
                // removes the appended material instead, which covers renderers outlined by
                // AddOutlineOnObject.
                if (gameObject.transform.Find(gameObject.name + OUTLINE_NAME_SUFFIX))
                {
                    outlineGameObject = gameObject.transform.Find(gameObject.name + OUTLINE_NAME_SUFFIX).gameObject;
                    if (outlineGameObject)
                    {
                        Destroy(outlineGameObject);
                        outlinedRenderers.Remove(renderer);
                        return true;
                    }
                }
            }

            return RemoveOutlineOnObject(gameObject);
        }

        /// <summary>
        /// Note: Should be call on the latest method
        /// </summary>
        public void RemoveAllOutlines()
        {
            // Each outline goes as RemoveOutline takes it: its child made by AddOutline, else the
            // appended material.
            foreach (Renderer outlinedRenderer in new List<Renderer>(outlinedRenderers))
            {
                RemoveOutline(outlinedRenderer.gameObject);
            }

            outlinedRenderers.Clear();
        }

        /// <summary>
        /// The shader property of the outline proper
        /// </summary>
        /// <param name="color">rgb color</param>
        public void SetColor(Color color)
        {
            // Writes to the shared static material, so the colour changes on every outline at
            // once.
            outlineMaterial.SetColor(Shader.PropertyToID("g_vOutlineColor"), color);
        }

        /// <summary>
        /// The shader property of the Width outline
        /// </summary>
        /// <param name="width">value of the size</param>
        public void SetWidth(float width)
        {
            // Clamped to 0.001..0.03 before it reaches the shader.
            if (width < MIN_WIDTH)
            {
                width = MIN_WIDTH;
            }
            else if (width > MAX_WIDTH)
            {
                width = MAX_WIDTH;
            }
            outlineMaterial.SetFloat(Shader.PropertyToID("g_flOutlineWidth"), width);
       }

        /// <summary>
        /// The shader property of the adjust of the outlines proper
        /// </summary>
        /// <param name="cornerAdjust">value of the angle on 0 - 2 scale</param>
        public void SetCornerAdjust(float cornerAdjust)
        {
            // Clamped to 0..2.
            if (cornerAdjust < MIN_ADJUST)
            {
                cornerAdjust = MIN_ADJUST;
            }
            else if (cornerAdjust > MAX_ADJUST)
            {
                cornerAdjust = MAX_ADJUST;
            }
            outlineMaterial.SetFloat(Shader.PropertyToID("g_flCornerAdjust"), cornerAdjust);
        }

        /// <summary>
        /// A Method to add a material
        /// </summary>
        /// <param name="renderer">Renderer</param>
        private void AddMaterial(Renderer renderer)
        {
            // The outline is appended as the last slot, and the whole array is reassigned so the
            // renderer picks it up.
            Material[] mats = new Material[renderer.sharedMaterials.Length + 1];
            renderer.sharedMaterials.CopyTo(mats, 0);
            mats[mats.Length - 1] = outlineMaterial;
            renderer.sharedMaterials = mats;
        }

        /// <summary>
        /// A method to remmove a material
        /// </summary>
        /// <param name="renderer">Renderer</param>
        /// <returns></returns>
        private bool RemoveMaterial(Renderer renderer)
        {
            // Scans from the end, so the most recently appended copy is removed first. Only one
            // copy is removed per call.
            for (int j = renderer.sharedMaterials.Length - 1; j >= 0; j--)
            {
                if (renderer.sharedMaterials[j] && renderer.sharedMaterials[j].name.Equals(OUTLINE_MATERIAL_NAME))
                {
                    Material[] mats = new Material[renderer.sharedMaterials.Length - 1];
                    // Two copies splice out index j. For example, with length 3 and j 1, [0] and
                    // then [2] go into a two-slot array.
                    System.Array.Copy(renderer.sharedMaterials, 0, mats, 0, j);
                    System.Array.Copy(renderer.sharedMaterials, j + 1, mats, j, renderer.sharedMaterials.Length - j - 1);
                    renderer.sharedMaterials = mats;
                    return true;
                }
            }

            return false;
        }
   }

}
