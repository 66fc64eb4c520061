/// <summary>
/// The grid of the material browser pages: laid out as the design pages' grid, with the same
/// number of cells per page (ButtonCellCount).
/// </summary>
public class MaterialButtonGridLayout : DesignButtonGridLayout
{
}
