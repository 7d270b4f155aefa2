// Stand-in for the Unity engine: the namespaces the scripts import and use nothing from (UnityEngine.SceneManagement, UnityEditor).
namespace UnityEngine.SceneManagement
{
}

namespace UnityEditor
{
}
