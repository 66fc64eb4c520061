namespace CYRIRAUtility
{
    /// <summary>
    /// Placeholder: PainterSelectedSurfaceFeedback imports this namespace but uses nothing from it.
    /// </summary>
    internal static class CYRIRAUtilityNamespace
    {
    }
}
