// Stand-in of the Unity engine (UnityEngine.dll): placeholder until the engine's core lands.
namespace UnityEngine.StandIn
{
    public static class Engine
    {
    }
}
