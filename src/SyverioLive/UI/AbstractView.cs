/*
 * Base for the main views. Show, Hide and Show(bool) only toggle the GameObject, and Unity's
 * OnEnable and OnDisable turn those changes into BeginDisplay and EndDisplay calls on the
 * subclass.
 */
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public abstract class AbstractView : MonoBehaviour
    {
        #region Abstract methods

        protected abstract void BeginDisplay();

        protected abstract void EndDisplay();

        #endregion

        #region GUI activity level

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Reads activeSelf, so it stays true while a parent is inactive and the view is not
        /// actually displayed.
        /// </summary>
        public bool Shown
        {
            get { return gameObject.activeSelf; }
        }

        #endregion

        #region MonoBehaviour methods

        private void OnEnable()
        {
            BeginDisplay();
        }

        private void OnDisable()
        {
            EndDisplay();
        }

        #endregion
    }
}
