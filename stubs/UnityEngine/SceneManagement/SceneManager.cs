// Stand-in for the Unity engine: namespaces the scripts import and use nothing from (UnityEngine.SceneManagement,
// UnityEngine.Assertions, UnityEditor). A namespace of a referenced assembly exists only with a type in it.
namespace UnityEngine.SceneManagement
{
	internal static class Namespace { }
}

namespace UnityEngine.Assertions
{
	internal static class Namespace { }
}

namespace UnityEditor
{
	internal static class Namespace { }
}
