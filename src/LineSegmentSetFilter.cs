/*
 * Merges clusters of mergeable line segments into single segments and lists them, together with
 * the segments that joined no cluster, longest first. ApplyFilter runs from the constructor. It
 * records for each segment the others that LineSegment.CanMergeSegments accepts. MergeBuckets then
 * gathers linked candidates into the first entry that reaches them and empties the other entries.
 * Each remaining list is collapsed with LineSegment.ForceMergeSegments, and segments that
 * MergeBuckets marks as used are left out of the unmatched copy.
 */
using OpenCVForUnity;
using System;
using System.Collections.Generic;
using System.Linq;

public class LineSegmentSetFilter
{
    private List<LineSegment> originalSet;
    private List<LineSegment> outputSet;

    /// <summary>
    /// Runs the filter at once, so OutputSet is complete after construction; the input is only
    /// read, and a null list throws at originalSet.Count.
    /// </summary>
    public LineSegmentSetFilter(List<LineSegment> input)
    {
        originalSet = input;
        ApplyFilter();
    }

    public List<LineSegment> OutputSet
    {
        get
        {
            if (outputSet == null)
            {
                outputSet = new List<LineSegment>();
            }
            return outputSet;
        }
    }

    private void ApplyFilter()
    {
        // merge candidates
        Dictionary<LineSegment, List<LineSegment>> mergeList = new Dictionary<LineSegment, List<LineSegment>>();
        // Tests every ordered pair on its own, so n segments cost n*(n-1) CanMergeSegments calls;
        // only segments with at least one accepted partner get an entry.
        for(int i = 0; i < originalSet.Count; i++)
        {
            LineSegment l0 = originalSet[i];
            for(int j = 0; j < originalSet.Count; j++)
            {
                LineSegment l1 = originalSet[j];
                if(l1 == l0)
                {
                    continue;
                }

                if(LineSegment.CanMergeSegments(l0, l1, 0.02617994f, 10f, -25f))
                {
                    if(!mergeList.ContainsKey(l0))
                    {
                        mergeList.Add(l0, new List<LineSegment>());
                    }
                    mergeList[l0].Add(l1);
                }
            }
        }
        DebugMergeList("Before", mergeList);

        List<LineSegment> usedSegments = new List<LineSegment>();
        // Example, with A~B and B~C accepted both ways: A:[B], B:[A,C], C:[B] become A:[B,C],
        // B:[], C:[], and A, B and C are all marked used.
        MergeBuckets(ref mergeList, ref usedSegments);
        DebugMergeList("After", mergeList);

        // bring over unmatched segments
        foreach (LineSegment ls in originalSet)
        {
            if(!usedSegments.Contains(ls))
            {
                OutputSet.Add(ls);
            }
        }

        foreach (KeyValuePair<LineSegment, List<LineSegment>> mergeCandidate in mergeList)
        {
            if(mergeCandidate.Value.Count > 0)
            {
                // merge everything and add to output set
                LineSegment finalMerged = mergeCandidate.Key;
                // iterate in reverse, folding each child into the one before it
                for(int i = mergeCandidate.Value.Count - 2; i >= 0; i--)
                {
                    // Folds from the end, in place: children [c0,c1,c2] give c1'=merge(c1,c2),
                    // then c0'=merge(c0,c1'), then the key is merged with c0'; with one child the
                    // loop is skipped.
                    mergeCandidate.Value[i] = LineSegment.ForceMergeSegments(mergeCandidate.Value[i], mergeCandidate.Value[i + 1]);
                }
                finalMerged = LineSegment.ForceMergeSegments(finalMerged, mergeCandidate.Value[0]);
                OutputSet.Add(finalMerged);
            }
        }

        // Sorts by Length, longest first; List.Sort is unstable, so segments of equal length may
        // come in any order.
        OutputSet.Sort(delegate(LineSegment a, LineSegment b) {
            if (a.Length > b.Length) return -1;
            else if (a.Length == b.Length) return 0;
            else return 1;
        });
    }

    /// <summary>
    /// Each key is marked used and absorbs the candidates of those children that have their own
    /// entries; the loop rereads Count, so absorbed lines are visited too, which reaches candidates
    /// several steps away.
    /// </summary>
    private void MergeBuckets(ref Dictionary<LineSegment, List<LineSegment>> mergeList, ref List<LineSegment> usedSegments)
    {
        List<LineSegment> linesInBucket = new List<LineSegment>();

        foreach (KeyValuePair<LineSegment, List<LineSegment>> mergeCandidate in mergeList)
        {
            if (!usedSegments.Contains(mergeCandidate.Key))
            {
                usedSegments.Add(mergeCandidate.Key);
            }
            for (int i = 0; i < mergeCandidate.Value.Count; i++)
            {
                if(mergeList.ContainsKey(mergeCandidate.Value[i]))
                {
                    CheckAndMergeChildren(mergeCandidate.Value[i], ref mergeList, ref linesInBucket);
                    if (usedSegments.Count > 0)
                    {
                        foreach (LineSegment ls in linesInBucket)
                        {
                            if (!mergeCandidate.Value.Contains(ls) && ls != mergeCandidate.Key)
                            {
                                mergeCandidate.Value.Add(ls);
                            }
                            if (!usedSegments.Contains(ls))
                            {
                                usedSegments.Add(ls);
                            }
                        }
                    }
                    linesInBucket.Clear();
                }
            }
        }
    }

    private void DebugMergeList(string prefix, Dictionary<LineSegment, List<LineSegment>> mergeList)
    {
        foreach (KeyValuePair<LineSegment, List<LineSegment>> mergeCandidate in mergeList)
        {
            if (mergeCandidate.Value.Count == 0)
            {
                continue;
            }

            string dbgStuff = string.Empty;
            for (int i = 0; i < mergeCandidate.Value.Count; i++)
            {
                dbgStuff += mergeCandidate.Value[i].Id + ",";
            }
        }
    }

    /// <summary>
    /// Moves the child's direct candidates into the bucket and empties the child's list, so that
    /// entry yields nothing later; each candidate enters the bucket before the recursive call, so
    /// that call returns at once.
    /// </summary>
    private void CheckAndMergeChildren(LineSegment child, ref Dictionary<LineSegment, List<LineSegment>> mergeList, ref List<LineSegment> usedSegments)
    {
        if(mergeList.ContainsKey(child) && !usedSegments.Contains(child))
        {
            List<LineSegment> toExpand = mergeList[child];
            foreach(LineSegment ls in toExpand)
            {
                if(!usedSegments.Contains(ls))
                {
                    usedSegments.Add(ls);
                }
                if(mergeList.ContainsKey(ls))
                {
                    CheckAndMergeChildren(ls, ref mergeList, ref usedSegments);
                }
            }
            mergeList[child].Clear();
        }
    }
}
