/*
 * Groups several body parts behind the base interface, so drawing, showing, resizing, coloring and
 * destroying the avatar forwards each call to every added part in insertion order. Its own
 * Patterns is empty and it never creates lines of its own. The overrides keep the base code from
 * touching its unset m_Lines.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using CYTATOR.Syverio.Ergo;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class Avatar2D : Abstract2DBodyPart
    {
        readonly List<Abstract2DBodyPart> m_BodyParts;

        protected override int[][] Patterns => new int[0][];

        public Avatar2D(params Abstract2DBodyPart[] bodyParts)
        {
            m_BodyParts = new List<Abstract2DBodyPart>();
            Array.ForEach(bodyParts, Add);
        }

        public void Add(Abstract2DBodyPart bodyPart)
        {
            // Parts already in the list (by Equals) are ignored, so a part's lines are created
            // only once when it is added.
            if (!m_BodyParts.Contains(bodyPart))
            {
                bodyPart.CreateLines();
                m_BodyParts.Add(bodyPart);
            }
        }

        public void Delete(Abstract2DBodyPart bodyPart)
        {
            bodyPart.DestroyLines();
            m_BodyParts.Remove(bodyPart);
        }

        public void Clear()
        {
            // Goes through the override, so every part's lines are destroyed before the list is
            // emptied.
            DestroyLines();
            m_BodyParts.Clear();
        }

        public override void Draw(Landmarks landmarks, float lineWidth)
        {
            foreach (var bodyPart in m_BodyParts)
            {
                bodyPart.Draw(landmarks, lineWidth);
            }
        }

        /// <summary>
        /// Show() and Hide() of the base class land here, so hiding the avatar hides every part.
        /// </summary>
        public override void Show(bool active)
        {
            foreach (var bodyPart in m_BodyParts)
            {
                bodyPart.Show(active);
            }
        }

        public override void DestroyLines()
        {
            foreach (var bodyPart in m_BodyParts)
            {
                bodyPart.DestroyLines();
            }
        }

        public override void ResizeLines(Canvas screenCanvas)
        {
            foreach (var bodyPart in m_BodyParts)
            {
                bodyPart.ResizeLines(screenCanvas);
            }
        }

        public override void UpdateColors(AvatarColorLevels colorLevels)
        {
            foreach (var bodyPart in m_BodyParts)
            {
                bodyPart.UpdateColors(colorLevels);
            }
        }
    }
}
