// Stand-in for the UnityEngine.Rendering namespace: src imports it but uses nothing from it.
namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder
    {
    }
}
