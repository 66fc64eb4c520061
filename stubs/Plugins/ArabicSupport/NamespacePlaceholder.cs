// Stand-in for the namespace ArabicSupport: src imports it but uses nothing from it.
namespace ArabicSupport
{
    internal static class NamespacePlaceholder
    {
    }
}
