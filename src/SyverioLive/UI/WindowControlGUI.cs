/*
 * Wires two serialized buttons at Start: one minimizes the window through MinimizeWindow.Minimize,
 * and the other quits the application with Application.Quit.
 */
using CYTATOR.SyverioLive.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    public class WindowControlGUI : MonoBehaviour
    {
        [SerializeField]
        private Button m_MinimizeButton;

        [SerializeField]
        private Button m_QuitButton;

        private void Start()
        {
            m_MinimizeButton.onClick.AddListener(MinimizeWindow.Minimize);
            m_QuitButton.onClick.AddListener(Application.Quit);
        }
    }
}
