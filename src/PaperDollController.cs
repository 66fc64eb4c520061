/// <summary>
/// Controller for "assetbundle_pd" geometry: a paper doll prefab with its bundle dependency.
/// </summary>
public class PaperDollController : BaseGeometryController
{
}
