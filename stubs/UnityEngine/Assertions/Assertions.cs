// Stand-in for the UnityEngine.Assertions namespace: src imports it but uses nothing from it.
namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder
    {
    }
}
