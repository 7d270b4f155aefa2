// Stand-in for the Unity engine: Space, the coordinate space of Transform operations.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
