using System;
using CYTATOR.Syverio.Common;
using UnityEngine;

namespace CYTATOR.Syverio.Devices
{
    /// <summary>Spawns the humanoid from its prefab when it wakes.</summary>
    public class DeviceSpawner : MonoBehaviourSingleton<DeviceSpawner>
    {
        public GameObject HumanoidPrefab;

        public GameObject Humanoid { get; private set; }

        public event Action<GameObject> OnHumanoidInstantiated;
        public event Action OnHumanoidKilled;

        private void Awake()
        {
            if (HumanoidPrefab == null)
            {
                Debug.LogWarning("DeviceSpawner: no humanoid prefab.");
                return;
            }
            Humanoid = Instantiate(HumanoidPrefab);
            Humanoid.SetActive(true);
            OnHumanoidInstantiated?.Invoke(Humanoid);
        }
    }
}
