using System;
using System.Collections.Generic;
using CYTATOR.Syverio.Common;
using UnityEngine;

namespace CYTATOR.Syverio.UI
{
    public enum GuiPanelType
    {
        Timeline,
        Recorder,
        AssessmentResult,
        CustomReplayControls,
        ProjectManager,
        TakesManager,
        DASHBOARD_TIMELINE,
        LIVE_SNAP_ASSESSMENT
    }

    /// <summary>
    /// Names the elements of a serialized array indexed by an enum.
    /// </summary>
    public class EnumArrayAttribute : PropertyAttribute
    {
        public readonly Type EnumType;

        public EnumArrayAttribute(Type enumType)
        {
            EnumType = enumType;
        }
    }

    /// <summary>
    /// Makes the panels from the scene's prefabs, one panel of each type at a time.
    /// </summary>
    public class GuiPanelsManager : MonoBehaviourSingleton<GuiPanelsManager>
    {
        [SerializeField]
        [EnumArray(typeof(GuiPanelType))]
        private GameObject[] m_PanelPrefabs = new GameObject[EnumExtension.Count<GuiPanelType>()];

        private readonly Dictionary<GuiPanelType, GameObject> m_Panels = new Dictionary<GuiPanelType, GameObject>();

        /// <summary>
        /// Replaces the panel of that type; null when the scene has no prefab for it.
        /// </summary>
        public static GameObject GeneratePanel(GuiPanelType type, Transform parent)
        {
            DestroyPanel(type);
            GameObject prefab = Instance.m_PanelPrefabs[(int)type];
            if (prefab == null) return null;

            GameObject panel = Instantiate(prefab, parent);
            panel.SetActive(true);
            return Instance.m_Panels[type] = panel;
        }

        public static GameObject GetPanel(GuiPanelType type)
        {
            return Exists && Instance.m_Panels.TryGetValue(type, out GameObject panel) && panel != null ? panel : null;
        }

        public static void DestroyPanel(GuiPanelType type)
        {
            GameObject panel = GetPanel(type);
            if (panel == null) return;
            Instance.m_Panels.Remove(type);
            panel.SetActive(false);
            Destroy(panel);
        }
    }
}
