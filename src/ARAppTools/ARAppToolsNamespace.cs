namespace ARAppTools
{
    /// <summary>
    /// Placeholder: TestMaterialsLibView imports this namespace but uses nothing from it.
    /// </summary>
    internal static class ARAppToolsNamespace
    {
    }
}
