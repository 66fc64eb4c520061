// Stand-in for the namespace TouchScript.Hit: src imports it but uses nothing from it.
namespace TouchScript.Hit
{
    internal static class NamespacePlaceholder
    {
    }
}
