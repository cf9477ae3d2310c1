// Stand-in of the HighlightsFX plugin (a camera's outline effect): it keeps the renderers it is given; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class HighlightsFX : MonoBehaviour
{
    public enum SortingType { Overlay, DepthFiltered }

    /// <summary>Every renderer given so far, with its outline colour and sorting.</summary>
    public readonly List<(Renderer renderer, Color color, SortingType sorting)> Highlighted = new List<(Renderer, Color, SortingType)>();

    public void AddRenderers(List<Renderer> renderers, Color color, SortingType sorting)
    {
        foreach (var renderer in renderers)
            Highlighted.Add((renderer, color, sorting));
    }
}
