/*
 * Pairs a menu toggle on the same GameObject with the view it opens, and logs an error at Start
 * when no view is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    [RequireComponent(typeof(Toggle))]
    public class SyverioMenuItem : MonoBehaviour
    {
        public AbstractView View;

        public Toggle Toggle
        {
            get { return GetComponent<Toggle>(); }
        }

        void Start()
        {
            if (!View) Debug.LogError("SyverioMenuItem : missing View reference.");
        }
    }
}
