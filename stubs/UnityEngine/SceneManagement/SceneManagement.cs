// Stand-in for the UnityEngine.SceneManagement namespace: src imports it but uses nothing from it.
namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder
    {
    }
}
