/*
 * Creates one humanoid from the assigned prefab as soon as this component wakes, and announces it
 * through OnHumanoidInstantiated.
 */
using System;
using CYTATOR.Syverio.Common;
using UnityEngine;

namespace CYTATOR.Syverio.Devices
{
    /// <summary>Spawns the humanoid from its prefab when it wakes.</summary>
    public class DeviceSpawner : MonoBehaviourSingleton<DeviceSpawner>
    {
        public GameObject HumanoidPrefab;

        public event Action<GameObject> OnHumanoidInstantiated;
        public event Action OnHumanoidKilled;

        private void Awake()
        {
            if (HumanoidPrefab == null)
            {
                Debug.LogWarning("DeviceSpawner: no humanoid prefab.");
                return;
            }
            GameObject humanoid = Instantiate(HumanoidPrefab);
            // Activates the copy in case the prefab is stored inactive. Only handlers subscribed
            // before this Awake receive the event.
            humanoid.SetActive(true);
            OnHumanoidInstantiated?.Invoke(humanoid);
        }
    }
}
