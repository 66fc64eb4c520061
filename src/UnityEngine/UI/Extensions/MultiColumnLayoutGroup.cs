using System.Collections.Generic;
using UnityEngine.EventSystems;


namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Layout Children in a Grid.
    /// </summary>
    public class MultiColumnLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// The preferred minimum space to be left between columns.
        /// </summary>
        public float MinimumSpacingX;

        /// <summary>
        /// The preferred maximum space to be left between columns.
        /// </summary>
        public float MaximumSpacingX;

        /// <summary>
        /// Space to be left between rows.
        /// </summary>
        public float SpacingY;

        /// <summary>
        /// Should extra horizontal space be alotted to spacing between columns?
        /// </summary>
        public bool ExpandHorizontalSpacing;

        /// <summary>
        /// Should children be expanded to fill the horizontal space of their columns?
        /// </summary>
        public bool ChildForceExpandWidth;

        /// <summary>
        /// Should children be expanded to fill the vertical space of their rows?
        /// </summary>
        public bool ChildForceExpandHeight;

    	/// <summary>
    	/// Gets or sets the preferred width of the column. If there is extra space on the horizontal it will be used to further the spacing or column width to fit.
    	/// </summary>
		public float PreferredColumnWidth;

    	/// <summary>
    	/// Minimum number of columns the table should conform to.  If space is and fewer columns are possible that require sapcing greater than PreferredColumnWidth then it will try to make up the difference rather than increase number of columns as a result.
    	/// </summary>
		public int MinimumColumnsWide;
 
        /// <summary>
        /// The spacing width between columns.
        /// </summary>
        public float SpacingX
        {
            get
            {
                // Column counts at or below MinimumColumnsWide use MinimumSpacingX; more columns
                // use MaximumSpacingX.
                float width = NumColumnsWide <= MinimumColumnsWide ? MinimumSpacingX : MaximumSpacingX;
                return width;
            }
        }

        /// <summary>
        /// The number of columns wide to layout the children
        /// </summary>
        public int NumColumnsWide
        {
            get
            {
                // Each column is budgeted PreferredColumnWidth plus MaximumSpacingX, e.g. inner
                // width 1000 with 200 + 20 gives floor(1000 / 220) = 4.
                int wide = Mathf.FloorToInt((rectTransform.rect.width - padding.left - padding.right) / (PreferredColumnWidth + MaximumSpacingX));
                // Raised to MinimumColumnsWide and never below 1, so the divisions by
                // NumColumnsWide in ColumnWidth stay defined.
                wide = Mathf.Max(wide < MinimumColumnsWide ? MinimumColumnsWide : wide, 1);
                return wide;
            }
        }

		/// <summary>
		/// The column width of a child.
		/// </summary>
		public float ColumnWidth
		{
			get
			{
				// Inner width minus the gaps, shared equally: 1000 wide, 4 columns, spacing 20
				// gives (1000 - 60) / 4 = 235.
				float width = (rectTransform.rect.width - padding.left - padding.right - (NumColumnsWide - 1) * SpacingX) / NumColumnsWide;
				return width;
			}
		}

        /// <summary>
        /// Returns the total preferred width of the `LayoutGroup`
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            // ColumnWidth is derived from the rect, so this adds back up to the current rect
            // width; preferred width is left at -1 and flexible at 0.
            float minWidth = ColumnWidth * NumColumnsWide + (NumColumnsWide - 1) * SpacingX + padding.left + padding.right;
            SetLayoutInputForAxis(minWidth, -1, -1, 0);
        }

        /// <summary>
        /// Calculate the layout element properties for the X axis.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            SetLayout(0, false);
        }

        /// <summary>
        /// Calculate the layout element properties for the Y axis.
        /// </summary>
        public override void SetLayoutVertical()
        {
            SetLayout(1, false);
        }

        /// <summary>
        /// Calculates the layout input vertical.
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
            // The vertical input runs the full placement in measuring mode to total the height.
            SetLayout(1, true);
        }

        /// <summary>
        /// Returns the alignment on the horizontal axis.
        /// </summary>
        protected bool IsCenterAlign
        {
            get
            {
                return childAlignment == TextAnchor.LowerCenter || childAlignment == TextAnchor.MiddleCenter || childAlignment == TextAnchor.UpperCenter;
            }
        }

        /// <summary>
        /// Returns true if the child alignment puts the child on the right.
        /// </summary>
        protected bool IsRightAlign
        {
            get
            {
                return childAlignment == TextAnchor.LowerRight || childAlignment == TextAnchor.MiddleRight || childAlignment == TextAnchor.UpperRight;
            }
        }

        /// <summary>
        /// Returns the alignment on the vertical axis.
        /// </summary>
        protected bool IsMiddleAlign
        {
            get
            {
                return childAlignment == TextAnchor.MiddleLeft || childAlignment == TextAnchor.MiddleRight || childAlignment == TextAnchor.MiddleCenter;
            }
        }

        /// <summary>
        /// Returns true if the child alignment puts the child on the bottom.
        /// </summary>
        protected bool IsLowerAlign
        {
            get
            {
                return childAlignment == TextAnchor.LowerLeft || childAlignment == TextAnchor.LowerRight || childAlignment == TextAnchor.LowerCenter;
            }
        }
       
       /// <summary>
       /// Position children based upon number of columns, spacing and padding.
       /// Each child is placed in the next column below the previous child of that column.
       /// </summary>
       /// <returns>The layout height.</returns>
       /// <param name="axis">Axis.</param>
       /// <param name="layoutInput">If set to <c>true</c> layout input.</param>
        public float SetLayout(int axis, bool layoutInput)
        {	
			float xPos = padding.left;
			float yPos = padding.top;

            // Store the lowest Y pos per column so we can check it when adding a child
            List<float> columnYPositions = new List<float>();
            for (int i = 0; i < NumColumnsWide; i++)
            {
                columnYPositions.Add(yPos);
            }

            int col = 0;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                int index = i;

                RectTransform child = rectChildren[index];

                // Find the LayoutElement component so we can set the column width
                LayoutElement childLayoutInfo = child.GetComponent<LayoutElement>();
                if(childLayoutInfo != null)
                {
                    // Width is set before the height query below so wrapping content reports its
                    // height at column width.
                    childLayoutInfo.preferredWidth = ColumnWidth;
                }

                float childHeight = LayoutUtility.GetPreferredSize(child, 1);

                // The measuring pass moves no children.
                if (!layoutInput)
                    LayoutChild(child, xPos, columnYPositions[col], axis);

                // Add the child size to the row height
                columnYPositions[col] += childHeight + SpacingY;
                // If it's the heighest column so far update the height
                yPos = (columnYPositions[col] > yPos) ? columnYPositions[col] : yPos;

                // Round robin: child i lands in column i modulo the column count, not in the
                // shortest column.
                col = col < NumColumnsWide - 1 ? col + 1 : 0;

                if (col > 0)
                {
                    xPos += ColumnWidth + SpacingX;
                }
                else
                {
                    xPos = padding.left;  
                }
            }

            // Drops the spacing after the last row and adds bottom padding, e.g. top 10, children
            // 50 and 60 in one column, spacing 5, bottom 10: 10 + 55 + 65 - 5 + 10 = 135.
            yPos -= SpacingY;
            yPos += padding.bottom;

            if (layoutInput && axis == 1)
            {
                // Minimum and preferred height are both the full content height.
                SetLayoutInputForAxis(yPos, yPos, -1, axis);
            }

            return yPos;
        }

        /// <summary>
        /// Position child based upon the current column, row this relates to padding and spacing as well as the size of the child.
        /// </summary>
        /// <param name="child">Child.</param>
        /// <param name="axis">Axis.</param>
		protected void LayoutChild(RectTransform child, float xOffset, float yOffset, int axis)
        {
            // Axis 1 is vertical, so despite its name childWidth holds the preferred height used
            // as the vertical size.
            float childWidth = LayoutUtility.GetPreferredSize(child, 1);
            
            if (axis == 0)
            {
				// Width is forced to ColumnWidth whatever the child prefers.
				SetChildAlongAxis(child, 0, xOffset, ColumnWidth);
            }
            else
            {
				SetChildAlongAxis(child, 1, yOffset, childWidth);
            }
        }
    }
}
