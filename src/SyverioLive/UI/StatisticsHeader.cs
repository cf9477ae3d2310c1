/*
 * Holds the statistics view's four tab toggles, assigned in the inspector. Start only logs an
 * error for each one left unassigned and adds no listeners or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    public class StatisticsHeader : MonoBehaviour
    {
        public Toggle MSDTab;
        public Toggle ManualHandlingTab;
        public Toggle CognitiveTab;
        public Toggle EnvironmentalTab;

        void Start()
        {
            if (!MSDTab) Debug.LogError("StatisticsHeader: missing MSDTab reference.");
            if (!ManualHandlingTab) Debug.LogError("StatisticsHeader: missing ManualHandlingTab reference.");
            if (!CognitiveTab) Debug.LogError("StatisticsHeader: missing CognitiveTab reference.");
            if (!EnvironmentalTab) Debug.LogError("StatisticsHeader: missing EnvironmentalTab reference.");
        }
    }
}
