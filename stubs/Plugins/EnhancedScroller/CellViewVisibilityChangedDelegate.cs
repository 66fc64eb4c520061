// Stand-in for EnhancedUI.EnhancedScroller.CellViewVisibilityChangedDelegate: a cell was shown or hidden.
namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);
}
