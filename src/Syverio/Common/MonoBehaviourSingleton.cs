using UnityEngine;

namespace CYTATOR.Syverio.Common
{
    /// <summary>
    /// Gives access to the scene's one T, found on first use, or created on a new GameObject when
    /// the scene has none (an abstract T is never created).
    /// </summary>
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        /// <summary>
        /// True when the scene holds a T; never creates one.
        /// </summary>
        public static bool Exists => Find() != null;

        public static T Instance
        {
            get
            {
                if (Find() == null && !typeof(T).IsAbstract)
                {
                    s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_Instance;
            }
        }

        private static T Find()
        {
            // A destroyed instance compares equal to null, so the scene is searched again.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            return s_Instance;
        }
    }
}
