// Stand-in for the namespace Stratus.Utilities: src imports it but uses nothing from it.
namespace Stratus.Utilities
{
    internal static class NamespacePlaceholder
    {
    }
}
