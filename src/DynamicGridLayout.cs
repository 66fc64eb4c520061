/*
 * Recomputes the GridLayoutGroup's cell size, padding and spacing from the parent RectTransform
 * every frame, in the editor too, but only after the parent's size changes. With Flexible or
 * FixedColumnCount constraints it fits columns by width, at least minimumCellsWide; otherwise it
 * fits rows by height, at least minimumCellsHigh. Cell size comes from the space left after
 * padding and GridCellAspectRatio, with MatchParentWidth or MatchParentHeight overriding one
 * dimension.
 */
using UnityEngine;
using UnityEngine.UI;

// Dynamically resizes the grid layout group cells based on sizer.
[RequireComponent(typeof(GridLayoutGroup))]
[ExecuteInEditMode]
public class DynamicGridLayout : MonoBehaviour 
{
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
	private RectTransform lastUpdateParentRectTransform;
	private Vector2 lastUpdateParentSize;

	public int minimumPadding = 15;
	public int maximumPadding = 20;
	public int minimumCellsWide = 3;
	public int minimumCellsHigh = 1;
	public float preferredCellHeight = 230;
	public float preferredCellWidth = 230;
	public float GridCellAspectRatio = 1.0f; //height:width
	public bool MatchParentHeight;
	public bool MatchParentWidth;
	public bool PadLeft = true;
	public bool PadRight = true;
	public bool PadTop = true;
	public bool PadBottom = true;

	private void Update()
	{
		Layout();
	}

	public void Layout()
	{
		RectTransform parentRectTransform = (RectTransform)transform.parent;

		// The size is cached before the zero-width check, so a zero-width parent is skipped until
		// its size changes again.
		if (lastUpdateParentRectTransform == null || 
			!Mathf.Approximately(lastUpdateParentSize.x, parentRectTransform.rect.width) ||
			!Mathf.Approximately(lastUpdateParentSize.y, parentRectTransform.rect.height))
		{
			lastUpdateParentRectTransform = parentRectTransform;
			lastUpdateParentSize = parentRectTransform.rect.size;
			if(parentRectTransform.rect.width == 0)
			{
				return;
			}

			float cellWidth = GridLayout.cellSize.x;
			float cellHeight = GridLayout.cellSize.y;
			int padding = minimumPadding; 

			if(GridLayout.constraint == GridLayoutGroup.Constraint.Flexible ||
			   GridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
			{
				// Example: parent 1000 wide, preferred width 230, maximum padding 20: floor(1000 /
				// 250) = 4 columns; 4 is above 3 so padding is 20, cellWidth = (1000 - 5 * 20) / 4
				// = 225, and height is 225 at ratio 1.
				int fitIn = Mathf.FloorToInt(parentRectTransform.rect.width / (preferredCellWidth+maximumPadding));
				// Minimum padding is used whenever the count is at or below the minimum, including
				// when it is raised to that minimum next.
				padding = (fitIn <= minimumCellsWide) ? minimumPadding : maximumPadding;
				fitIn = (fitIn < minimumCellsWide) ? minimumCellsWide : fitIn;

				// Reserves fitIn + 1 paddings, one before each column and one after the last,
				// whether or not left and right padding are enabled.
				cellWidth = (parentRectTransform.rect.width - ((fitIn + 1) * padding)) / fitIn;
				// ensure height consistency
				cellHeight = cellWidth * GridCellAspectRatio;

				if(MatchParentHeight)
				{
					cellHeight = parentRectTransform.rect.height;
					// subtract out any padding that is included
					if(PadTop)
					{
						cellHeight -= padding;
					}
					if(PadBottom)
					{
						cellHeight -= padding;
					}
				}

				GridLayout.cellSize = new Vector2(cellWidth, cellHeight);
				GridLayout.padding = new RectOffset(PadLeft?padding:0, PadRight?padding:0, PadTop?padding:0, PadBottom?padding:0);
				GridLayout.spacing = new Vector2(padding, padding);
			}
			else
			{
				// Example: parent 500 high, preferred height 230, maximum padding 20: floor(500 /
				// 250) = 2 rows, padding 20, cellHeight = (500 - 3 * 20) / 2 = 220.
				int fitIn = Mathf.FloorToInt(parentRectTransform.rect.height / (preferredCellHeight+maximumPadding));
				padding = (fitIn <= minimumCellsHigh) ? minimumPadding : maximumPadding;
				fitIn = (fitIn < minimumCellsHigh) ? minimumCellsHigh : fitIn;

				cellHeight = (parentRectTransform.rect.height - ((fitIn + 1) * padding)) / fitIn;
				// ensure height consistency
				cellWidth = cellHeight / GridCellAspectRatio;
			}

			// MatchParentWidth takes precedence over MatchParentHeight, giving the full parent
			// width minus enabled side padding.
			if(this.MatchParentWidth)
			{
				cellWidth = parentRectTransform.rect.width;
				// subtract out any padding that is included
				if(PadLeft)
				{
					cellWidth -= padding;
				}
				if(PadRight)
				{
					cellWidth -= padding;
				}
			}
			else if(MatchParentHeight)
			{
				cellHeight = parentRectTransform.rect.height;
				// subtract out any padding that is included
				if(PadTop)
				{
					cellHeight -= padding;
				}
				if(PadBottom)
				{
					cellHeight -= padding;
				}
			}

	
			GridLayout.cellSize = new Vector2(cellWidth, cellHeight);
			GridLayout.padding = new RectOffset(PadLeft?padding:0, PadRight?padding:0, PadTop?padding:0, PadBottom?padding:0);
			GridLayout.spacing = new Vector2(padding, padding);
		}
	}
}
