// Stand-in for the namespace TMPro (TextMesh Pro): src imports it but uses nothing from it.
namespace TMPro
{
    internal static class NamespacePlaceholder
    {
    }
}
