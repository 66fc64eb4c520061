// Stand-in for the namespace UnityStandardAssets.CrossPlatformInput: src imports it but uses nothing from it.
namespace UnityStandardAssets.CrossPlatformInput
{
    internal static class NamespacePlaceholder
    {
    }
}
