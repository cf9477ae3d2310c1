// Stand-in of Unity's SceneManagement (UnityEngine.SceneManagement): the one scene, built in code.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
        public bool isLoaded => true;
        public GameObject[] GetRootGameObjects() => World.Roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
