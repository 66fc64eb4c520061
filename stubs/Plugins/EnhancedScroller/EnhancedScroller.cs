// Stand-in for EnhancedUI.EnhancedScroller.EnhancedScroller: a recycling list of cells fed by a
// delegate. Layout is not computed, so the scroll position is a data index and the viewport shows
// the one cell at it: that cell is asked of the delegate (which makes it with GetCellView, reusing a
// hidden cell of the same prefab or instantiating the prefab under the scroller) and the others are
// hidden. A jump with a tween reaches its cell after tweenTime of simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeOutQuad
        }

        public bool snapping;

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

        public ScrollerSnappedDelegate scrollerSnapped;

        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOfCell =
            new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();
        private EnhancedScrollerCellView activeCell;
        private int numberOfCells;
        private int currentIndex;

        private bool jumping;
        private int jumpTarget;
        private float jumpTimeLeft;
        private Action jumpComplete;
        private bool snapAfterDrag;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        // Rebuilds the cells from the delegate and scrolls to scrollPositionFactor (0 = first cell,
        // 1 = last cell).
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            jumping = false;
            HideActiveCell();
            numberOfCells = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            currentIndex = 0;
            if (numberOfCells > 0)
            {
                currentIndex = Mathf.Clamp(Mathf.RoundToInt(scrollPositionFactor * (numberOfCells - 1)), 0, numberOfCells - 1);
                ShowCell(currentIndex);
            }
        }

        // A hidden cell made from cellPrefab, shown again, else a new instance of the prefab under
        // the scroller.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cellView = null;
            for (int i = 0; i < recycledCells.Count; i++)
            {
                if (recycledCells[i] != null && prefabOfCell[recycledCells[i]] == cellPrefab)
                {
                    cellView = recycledCells[i];
                    recycledCells.RemoveAt(i);
                    break;
                }
            }
            if (cellView == null)
            {
                cellView = Instantiate(cellPrefab);
                cellView.transform.SetParent(transform, false);
                cellView.transform.localPosition = Vector3.zero;
                cellView.transform.localRotation = Quaternion.identity;
                cellView.transform.localScale = Vector3.one;
                prefabOfCell[cellView] = cellPrefab;
            }
            cellView.gameObject.SetActive(true);
            return cellView;
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            if (numberOfCells == 0)
            {
                return;
            }
            jumpTarget = Mathf.Clamp(dataIndex, 0, numberOfCells - 1);
            this.jumpComplete = jumpComplete;
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                FinishJump();
                return;
            }
            jumping = true;
            jumpTimeLeft = tweenTime;
        }

        // Comes to rest on the cell at the scroll position and raises scrollerSnapped.
        public void Snap()
        {
            if (numberOfCells == 0 || activeCell == null)
            {
                return;
            }
            if (scrollerSnapped != null)
            {
                scrollerSnapped(this, currentIndex, currentIndex, activeCell);
            }
        }

        // After a drag the scroller snaps once it has stopped, on the next frame (there is no inertia),
        // if snapping is on.
        public void SetSnapAfterDrag()
        {
            snapAfterDrag = true;
        }

        private void Update()
        {
            if (jumping)
            {
                jumpTimeLeft -= Time.deltaTime;
                if (jumpTimeLeft <= 1e-4f)
                {
                    jumping = false;
                    FinishJump();
                }
            }
            if (snapAfterDrag)
            {
                snapAfterDrag = false;
                if (snapping)
                {
                    Snap();
                }
            }
        }

        private void FinishJump()
        {
            if (jumpTarget != currentIndex || activeCell == null)
            {
                HideActiveCell();
                currentIndex = jumpTarget;
                ShowCell(currentIndex);
            }
            Action complete = jumpComplete;
            jumpComplete = null;
            if (complete != null)
            {
                complete();
            }
        }

        private void ShowCell(int dataIndex)
        {
            EnhancedScrollerCellView cellView = Delegate.GetCellView(this, dataIndex, dataIndex);
            if (cellView == null)
            {
                return;
            }
            cellView.name = "Cell " + dataIndex;
            activeCell = cellView;
            if (cellViewVisibilityChanged != null)
            {
                cellViewVisibilityChanged(cellView);
            }
        }

        private void HideActiveCell()
        {
            EnhancedScrollerCellView cellView = activeCell;
            activeCell = null;
            if (cellView == null)
            {
                return;
            }
            cellView.gameObject.SetActive(false);
            recycledCells.Add(cellView);
            if (cellViewVisibilityChanged != null)
            {
                cellViewVisibilityChanged(cellView);
            }
        }
    }
}
