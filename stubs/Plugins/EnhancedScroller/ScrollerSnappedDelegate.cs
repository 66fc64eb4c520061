// Stand-in for EnhancedUI.EnhancedScroller.ScrollerSnappedDelegate: the scroller came to rest on a cell.
namespace EnhancedUI.EnhancedScroller
{
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);
}
