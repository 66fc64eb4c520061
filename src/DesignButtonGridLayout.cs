/*
 * Shrinks this object's GridLayoutGroup cells on wide screens and reports how many button cells
 * are shown. Awake records the unscaled size in OriginalCellSize before scaling it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class DesignButtonGridLayout : MonoBehaviour 
{
	public Vector2 OriginalCellSize;

	private GridLayoutGroup gridLayout;
	private GridLayoutGroup GridLayout
	{
		get
		{
			if (gridLayout == null)
			{
				gridLayout = GetComponent<GridLayoutGroup>();
			}
			return gridLayout;
		}
	}
	public float SmallScaleFactorX = 0.71304345f;
	public float SmallScaleFactorY = 0.87857145f;

	private void Awake()
	{
		OriginalCellSize = GridLayout.cellSize; 
		if(UIUtils.IsWideScreen())
		{
			float tileCellSizeX = GridLayout.cellSize.x * SmallScaleFactorX;
			float tileCellSizeY = GridLayout.cellSize.y * SmallScaleFactorY;
			GridLayout.cellSize = new Vector2(tileCellSizeX, tileCellSizeY);
		}
	}

	public static int ButtonCellCount()
	{
		int x = 2;
		int y = 4;

		if(UIUtils.IsWideScreen())
		{
			x = 1;//cut off half the right side
		}

		// Example: 2 x 4 = 8 cells normally, or 1 x 4 = 4 cells on wide screens.
		return x * y;
	}
}
