using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CYTATOR.SyverioLive.Mediapipe;

namespace CYTATOR.Syverio.Media
{
    /// <summary>
    /// Timeline bar indicating where the media is located
    /// </summary>
    public class VideoJumpBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Image Bar;                       // The UI bar showing the position/jump
        public bool AllowHovering;              // Whether the bar allows hovering

        private bool hovering;                  // If the mouse is hovering this bar

        /// <summary>
        /// Returns and sets if the bar is interactable by checking if the 
        /// <see cref="Image"/> component is enabled 
        /// </summary>
        public bool Interactable
        {
            // The Image's enabled flag doubles as the interactable state, so hiding the bar also
            // stops it receiving pointer events.
            get { return Bar.enabled; }
            set { Bar.enabled = value; }
        }

        /// <summary>
        /// Returns the X position of the bar
        /// </summary>
        public float Position { get { return Bar.rectTransform.position.x; } }

        /// <summary>
        /// Returns the lossy scale of the bar
        /// Used for calculating the mouse position relative to the scale
        /// </summary>
        public float Scale { get { return Bar.rectTransform.lossyScale.x; } }

        /// <summary>
        /// Returns the actual width of the bar
        /// </summary>
        public float ScaledWidth { get { return Bar.rectTransform.rect.width * Scale; } }

        /// <summary>
        /// Returns the X min point of the scaled rectangle "bar"
        /// </summary>
        public float ScaledXMin { get { return Bar.rectTransform.rect.xMin * Scale; } }

        /// <summary>
        /// Returns the x position of the mouse
        /// </summary>
        public float MouseXPos { get { return Input.mousePosition.x; } }

        /// <summary>
        /// Returns the mouse position in proportion to the bar width and scale
        /// </summary>
        public float Proportion { get { return (MouseXPos - ScaledXMin - Position) / ScaledWidth; } }

        /// <summary>
        /// Event broadcasted when the jumpbar is clicked and
        /// the timeline has to jump to a specific position of time
        /// </summary>
        public event Action<float> OnJumpBarClicked;

        /// <summary>
        /// Starts with zero fillmount (value of the video given by the percentage)
        /// </summary>
        void Start()
        {
            Bar.fillAmount = 0f;
        }

        /// <summary>
        /// While hovering, updates the position of the fill amount, according to the mouse position
        /// </summary>
        void Update()
        {
            if (AllowHovering)
            {
                // The fill shows the hover point only while the pointer is over the bar; otherwise
                // it stays empty.
                Bar.fillAmount = hovering ? Proportion : 0f;
            }
        }

        /// <summary>
        /// When the mouse enters the flag it sets hover as true
        /// </summary>
        /// <param name="ped">The pointer data for calculating further aspects</param>
        public void OnPointerEnter(PointerEventData ped)
        {
            hovering = true;
        }

        /// <summary>
        /// When the mouse exits the bar it sets back the fillamount to zero
        /// </summary>
        /// <param name="ped">The pointer data for calculating further aspects</param>
        public void OnPointerExit(PointerEventData ped)
        {
            // Reset here too, since Update only clears the fill when hovering is allowed.
            Bar.fillAmount = 0f;
            hovering = false;
        }

        /// <summary>
        /// When the jumpbar is clicked, it sends a proportional event
        /// for the timeline jump to a specific time according to the
        /// position of the jumpbar
        /// </summary>
        /// <param name="ped">The pointer data for calculating further aspects</param>
        public void OnPointerClick(PointerEventData ped)
        {
            // Sends the same 0 to 1 proportion used for the hover fill, so listeners map it onto
            // the media duration.
            OnJumpBarClicked?.Invoke(Proportion);
        }
    }
}
