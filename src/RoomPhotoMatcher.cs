using OpenCVForUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This class manages the analysis of the image and produces a score that represents how likely each possible seam representation is.
/// </summary>
public class RoomPhotoMatcher
{
    public enum MatchRequestType
    {
        ANALYZE_ONLY = 0,
        ANALYZE_PLUS_CATEGORIZE = 1,
        CATEGORIZE_ONLY = 2,
        MATCH_ONLY = 3,
        FULL_MATCH = 4,
        NONE = 5
    }

    public enum RoomMatchStatus : int
    {
        ANALYSIS_STARTED = 0,
        ANALYSIS_COMPLETE = 1,
        CATEGORIZATION_STARTED = 2,
        CATEGORIZATION_COMPLETE = 3,
        MATCH_STARTED = 4,
        MATCH_UPDATED = 5,
        MATCH_FAILED = 6,
        MATCH_COMPLETED = 7
    }

    public delegate void RoomMatchResultHandler(RoomMatchStatus result, RoomPhotoMatcher matcher);

    protected enum RequestProcessingState
    {
        ANALYZING = 0,
        CATEGORIZING = 1,
        MATCHING = 2,
        CANCELED = 3,
        NONE = 4
    }

    protected MatchRequestType currentMatchRequest = MatchRequestType.NONE;

    protected RequestProcessingState state = RequestProcessingState.NONE;
    
    private RoomManager room;
    private List<LineSegment> segments;
    private List<ImageSeam> seams;
    private List<RoomMatchProcedure> matchers;
    private SurfaceManager.SurfaceType targetQuadType;
    private int matchIndex;
    private Mat seamOutput;
    private Mat sourceMat;
    private Mat analysisMat;
    private RoomMatchResultHandler resultHandler;
    private float camFOV;
    private IO.Swagger.Model.TransformItem camTransform;
    private Canvas contextCanvas;
    private RawImage referenceImage;
    private Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies;

    /// <summary>
    /// Normal time delay between match steps which shows the progress of a match during playback
    /// </summary>
    protected const float STEP_DELAY = 0.025f;

    /// <summary>
    /// Delegate method which generates a history object with the completed analysis
    /// </summary>
    protected RoomPhotoAnalyzer.HistoryCreatedDelegate historian;
    private RoomPhotoAnalyzer analyzer;


    public RoomPhotoMatcher(Mat sourceMat, 
                            RoomManager room,
                            RoomMatchResultHandler resultHandler,
                            RoomPhotoAnalyzer.HistoryCreatedDelegate historian = null,
                            bool isAnimated = true)
    {
        this.sourceMat = sourceMat;
        this.room = room;
        this.resultHandler = resultHandler;
        this.historian = historian;
    }


    # region API ***************************************************************************************************************************
    public bool IsBusy
    { 
        get 
        {
            return state != RequestProcessingState.NONE;
        }
    }

    public SurfaceManager.SurfaceType TargetSurface
    {
        get
        {
            return targetQuadType;
        }
        set
        {
            targetQuadType = value;
        }
    }
    public List<ImageSeam> Seams
    {
        get
        {
            return seams;
        }
        set
        {
            seams = value;
        }
    }
    public List<LineSegment> Segments
    {
        get
        {
            return segments;
        }
    }
    public Dictionary<EdgeType.EdgeCode, RoomSeamProxy> Proxies
    {
        get 
        {
            if (proxies == null)
            {
                // Built once from the room on first access and cached for the lifetime of this
                // matcher. room must be non-null by then.
                proxies = room.CreateSeamsSet();
            }

            return proxies;
        }
    }

    /// <summary>
    /// Dispose of local resources.
    /// </summary>
    ~RoomPhotoMatcher()
    {
        // Releases the native memory of the last analysis clone. sourceMat is never disposed here.
        if (analysisMat != null)
        {
            analysisMat.Dispose();
        }
    }

    /// <summary>
    /// Attempts to cancel and reset the current matching operation.
    /// </summary>
    /// <returns><c>true</c>, if cancel was current, <c>false</c> otherwise.</returns>
    public bool Cancel()
    {
        if (!IsBusy)
        {
            return false;
        }

        // IsBusy stays true while CANCELED. currentMatchRequest is cleared so the next
        // ProcessRequest is accepted, and that call resets state to NONE. Without that reset every
        // pipeline stage would return at its CANCELED check.
        state = RequestProcessingState.CANCELED;
        currentMatchRequest = MatchRequestType.NONE;

        return true;
    }

    /// <summary>
    /// Process the given image analysis, features extraction, categorization, and room matching request.
    /// </summary>
    /// <param name="type">the kind of request to process</param>
    /// <returns><c>true</c>, if request was accepted for processing, <c>false</c> otherwise.</returns>
    public bool ProcessRequest(MatchRequestType type)
    {
        // Only one request runs at a time. currentMatchRequest returns to NONE only when a request
        // finishes or is canceled.
        if (currentMatchRequest != MatchRequestType.NONE)
        {
            return false;
        }

        currentMatchRequest = type;
        // Resets a leftover CANCELED state. Otherwise DoAnalysis, DoCategorization and DoMatch
        // would all return immediately.
        state = RequestProcessingState.NONE;

        switch (currentMatchRequest)
        {
            // ANALYSIS as a stand alone task is basically clean up of the original image (and shows psuedo image progression to end user)
            case MatchRequestType.ANALYZE_ONLY:
                DoAnalysis();
                break;

            // Forcing new analysis, when starting with categorize - must clear segments, analyze and match.
            case MatchRequestType.ANALYZE_PLUS_CATEGORIZE:
                segments = null;
                DoAnalysis();
                break;

            // CATEGORIZATION needs segments, if available, simply produces new scores based on those segment findings, otherwise does analysis first.
            case MatchRequestType.CATEGORIZE_ONLY:
                DoCategorization();
                break;

            // Categorize shortcut to MATCHING
            case MatchRequestType.FULL_MATCH:
                // FULL_MATCH always re-runs analysis, even when segments already exist. Analysis
                // then chains into categorization and matching through OnAnalysisCompleted.
                DoAnalysis();
                break;

            // MATCHING as a stand alone task needs categorization to have data in seams
            case MatchRequestType.MATCH_ONLY:
                DoMatch();
                break;
        }

        return true;
    }

    #endregion

    #region Pipeline operations ********************************************************************************************************

    /// <summary>
    /// Does the analysis owned by this pipeline segment.
    /// </summary>
    protected void DoAnalysis()
    {
        if (state == RequestProcessingState.CANCELED)
        {
            return;
        }

        state = RequestProcessingState.ANALYZING;
        MatchingUpdate(RoomMatchStatus.ANALYSIS_STARTED);

        if (analyzer != null)
        {
            analyzer = null;
        }

        // The previous clone is disposed first so its native memory is released before it is
        // replaced.
        if (analysisMat != null)
        {
            analysisMat.Dispose();
        }

        // The analyzer works on a clone, so sourceMat keeps its content for the dimensions read by
        // categorization and matching and for later re-runs.
        analysisMat = sourceMat.clone();

        analyzer = new RoomPhotoAnalyzer(historian, Singleton<ProjectEditor>.Instance.Settings.DefaultAnalysisSettings);
        analyzer.Analyze(analysisMat, OnAnalysisCompleted);
    }

    public EdgeType.EdgeCode CurrentTargetEdge
    {
        get
        {
            // Unknown is returned outside the matching state and once matchIndex has moved past
            // the last procedure.
            if (matchers != null && matchers.Count > 0 && state == RequestProcessingState.MATCHING && matchIndex < matchers.Count)
            {
                return matchers[matchIndex].SeamCode;    
            }

            return EdgeType.EdgeCode.Unknown;
        }
    }


    /// <summary>
    /// Determines if the analysis result contains any segments, and if so, starts the feature extraction step.
    /// </summary>
    /// <param name="results">analysis segments</param>
    private void OnAnalysisCompleted(List<LineSegment> results)
    {
        if (state == RequestProcessingState.CANCELED)
        {
            return;
        }

        segments = results;

        MatchingUpdate(RoomMatchStatus.ANALYSIS_COMPLETE);

        // Only ANALYZE_ONLY stops here. Every other request goes on to categorization.
        if (currentMatchRequest == MatchRequestType.ANALYZE_ONLY)
        {
            state = RequestProcessingState.NONE;
            currentMatchRequest = MatchRequestType.NONE;
        }
        else
        {
            DoCategorization();
        } 
    }

    /// <summary>
    /// Does the scoring operation.
    /// </summary>
    protected void DoCategorization()
    {
        if (state == RequestProcessingState.CANCELED)
        {
            return;
        }

        // will call analyis process just in case the analysis data is not available
        if (segments == null)
        {
            state = RequestProcessingState.ANALYZING;
            DoAnalysis();
            return;
        }

        MatchingUpdate(RoomMatchStatus.CATEGORIZATION_STARTED);
        state = RequestProcessingState.CATEGORIZING;
        Vector2 dimensions = new Vector2((float)sourceMat.cols(), (float)sourceMat.rows());
        RoomSeamRanker ranker = new RoomSeamRanker(dimensions);

        seams = ranker.GetScoredSeams(segments);
        // Descending by score, e.g. 0.2, 0.9, 0.5 becomes 0.9, 0.5, 0.2. Later steps depend on
        // this order: TempSeamDictionary keeps the first seam of each code, and AddMatcherForSeam
        // gives the rotating procedures only to the first seam that has a proxy.
        seams.Sort((a, b) => b.Score.CompareTo(a.Score)); // inverts sort order (so larger numbers go to front)

        MatchingUpdate(RoomMatchStatus.CATEGORIZATION_COMPLETE);

        // Both categorize requests end here; FULL_MATCH and MATCH_ONLY continue to DoMatch.
        if (currentMatchRequest == MatchRequestType.CATEGORIZE_ONLY ||
            currentMatchRequest == MatchRequestType.ANALYZE_PLUS_CATEGORIZE)
        {
            state = RequestProcessingState.NONE;
            currentMatchRequest = MatchRequestType.NONE;
        }
        else
        {
            DoMatch();
        } 
    }

    /// <summary>
    /// A matching request was made to work against all analyzed seams using the final categorization results.
    /// 
    /// Determine how seams are connected and which surface it belongs to and (if any) the specific information to transform the space to match those seams. Then
    /// use various checks to ensure proper behavior before defining relevant match operation markers. If a match process cannot be completed, the match failed
    /// event is passed to listeners and the current process is ended.
    /// 
    /// Note that the match steps are run one after another with a short delay until done.
    /// </summary>
    protected void DoMatch()
    {
        if (state == RequestProcessingState.CANCELED)
        {
            return;
        }

        // A missing seam list cascades backwards. Categorization runs first, and analysis before
        // it if segments are also null. OnAnalysisCompleted then continues forward, so MATCH_ONLY
        // on a fresh matcher runs the whole pipeline.
        if (seams == null)
        {
            DoCategorization();
            return;
        }

        state = RequestProcessingState.MATCHING;
        
        if (Seams == null || Seams.Count == 0)
        {
            MatchingUpdate(RoomMatchStatus.MATCH_FAILED);
            state = RequestProcessingState.NONE;
            currentMatchRequest = MatchRequestType.NONE;
            return;
        }

        Vector2 dimensions = new Vector2((float)sourceMat.cols(), (float)sourceMat.rows());

        MatchingUpdate(RoomMatchStatus.MATCH_STARTED);
        
        AddSeamMatchers(dimensions);

        // Matchers can still be empty when every factory call returned no procedures. That ends
        // the request as a failed match rather than starting the step chain.
        if (matchers.Count == 0)
        {
            MatchingUpdate(RoomMatchStatus.MATCH_FAILED);
            state = RequestProcessingState.NONE;
            currentMatchRequest = MatchRequestType.NONE;
        }
        else
        {
            matchIndex = 0;
            LeanTween.delayedCall(STEP_DELAY, NextMatchStep);
        }
    }

    /// <summary>
    /// Performs the test match. It accepts generic image seams often for debuging purposes - the source of the segment
    /// may be categorized or not, and it may be specifically forced to a given seam type.
    /// </summary>
    /// <returns><c>true</c>, if test match was done, <c>false</c> otherwise.</returns>
    /// <param name="forceSegment">Force segment.</param>
    /// <param name="forceCode">Force code.</param>
    public bool DoTestMatch(LineSegment forceSegment, EdgeType.EdgeCode forceCode = EdgeType.EdgeCode.Unknown)
    {
        if (state == RequestProcessingState.CANCELED)
        {
            return false;
        }

        if (currentMatchRequest != MatchRequestType.NONE)
        {
            return false;
        }

        currentMatchRequest = MatchRequestType.FULL_MATCH;

        // The forced segment replaces all analysis results, so any categorization that follows
        // ranks only this one segment.
        segments = new List<LineSegment>();
        segments.Add(forceSegment);

        // if we need to create our own categories (fuzzy name value)
        seams = new List<ImageSeam>();

        // With no forced code, categorization scores the single segment and replaces the empty
        // seam list. With a code, the seam is used as given and categorization is skipped.
        if (forceCode == EdgeType.EdgeCode.Unknown)
        {
            DoCategorization();

            return true;
        }

        seams.Add(new ImageSeam(forceSegment, forceCode));

        DoMatch();

        return true;
    }

    /// <summary>
    /// Process each of the match steps sequentially and update the room matching status.
    /// </summary>
    private void NextMatchStep()
    {
        // Cancel takes effect here, at the next tick. The delayed call already queued still fires
        // but returns at once, so no further step runs.
        if (state == RequestProcessingState.CANCELED)
        {
            return;
        }

        // if this process instance has been terminated (here for extra safety)
        if (this == null)
        {
            return;
        }

        if (matchIndex >= matchers.Count)
        {
            MatchingUpdate(RoomMatchStatus.MATCH_FAILED);

            return;
        }

        float DELAY_TIME = STEP_DELAY;

        // A step that returns false is retried at the same index on the next tick, with
        // MATCH_UPDATED sent each time. matchIndex only moves forward on success.
        bool success = matchers[matchIndex].Step(room);

        if (success)
        {
            matchIndex++;

            // cascade to done - if we can no longer move forward
            if (matchIndex >= matchers.Count)
            {
                state = RequestProcessingState.NONE;
                currentMatchRequest = MatchRequestType.NONE;
                MatchingUpdate(RoomMatchStatus.MATCH_COMPLETED);

                return;
            }
        }
        
        MatchingUpdate(RoomMatchStatus.MATCH_UPDATED);
        // The delayed call is bound to room.gameObject, so the chain of steps belongs to the
        // room's object rather than to this matcher.
        LeanTween.delayedCall(room.gameObject, DELAY_TIME, NextMatchStep);
    }

    #endregion

    /// <summary>
    /// Notify the matching results.
    /// </summary>
    /// <param name="withResult"></param>
    private void MatchingUpdate(RoomMatchStatus withResult)
    {
        resultHandler(withResult, this);
    }


    #region complicated process of adding matchers **************************************************************************************

    #region seam set matchers -- we do not know a category?

    /// <summary>
    /// Adds the matchers for seam set - generic seams collection.
    /// </summary>
    /// <param name="dimensions"></param>
    private void AddSeamMatchers(Vector2 dimensions)
    {
        matchers = new List<RoomMatchProcedure>();
        
        // Any target other than the three walls falls back to the generic seam-set matching.
        switch (TargetSurface)
        {
            case SurfaceManager.SurfaceType.BACKWALL:
                AddMatchersForBackWall(dimensions);
                break;
            case SurfaceManager.SurfaceType.LEFTWALL:
                AddMathcersForSideWall(dimensions, room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL]);
                break;
            case SurfaceManager.SurfaceType.RIGHTWALL:
                AddMathcersForSideWall(dimensions, room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL]);
                break;
            default:
                AddMatchersForSeamSet(dimensions);
                break;
        }
    }
    private void AddMatchersForBackWall(Vector2 dimensions)
    {
        Dictionary<EdgeType.EdgeCode, ImageSeam> lookup = TempSeamDictionary();

        // these are listed in priority ORDER ! theoretically this is a waterfall down the list of preferred seams

        // interiors you commonly see bottom to wall corners so floor back is the first choice b/c seams more likely to be vertical,
        // we assume a calm photo with no cross angles or drastic misalignment
        if (lookup.ContainsKey(EdgeType.EdgeCode.BackFloor) && Proxies.ContainsKey(EdgeType.EdgeCode.BackFloor))
        {
            EdgeType.EdgeCode bestSide = GetBestSideForRotate(lookup, true);
            if (bestSide != EdgeType.EdgeCode.Unknown)
            {
                SurfaceManager resolvedSurface = bestSide == EdgeType.EdgeCode.LeftBack ? room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL] : room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL];
                
                // The anchor is the endpoint of the chosen corner seam with the larger y, the end
                // that meets the floor seam. The ceiling branch below takes the smaller y instead.
                Point anchorPt = lookup[bestSide].Segment.Pt1.y > lookup[bestSide].Segment.Pt2.y ?
                    lookup[bestSide].Segment.Pt1 :
                    lookup[bestSide].Segment.Pt2;

                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawWithFixedCornerProcedures(
                    room.Surfaces[SurfaceManager.SurfaceType.BACKWALL],
                    resolvedSurface,
                    room.Surfaces[SurfaceManager.SurfaceType.FLOOR], 
                    lookup[EdgeType.EdgeCode.BackFloor], 
                    Proxies[EdgeType.EdgeCode.BackFloor],
                    anchorPt, 
                    dimensions, 
                    6);

                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }
            
            List<RoomMatchProcedure> matchesAdded1 = RoomMatchProcedureFactory.NewYawSlopePushIntersectProcedures(lookup[EdgeType.EdgeCode.BackFloor], Proxies[EdgeType.EdgeCode.BackFloor], dimensions, 6);

            if (matchesAdded1.Count > 0)
            {
                matchers.AddRange(matchesAdded1);
            }
        }
        else if (lookup.ContainsKey(EdgeType.EdgeCode.BackCeiling) && Proxies.ContainsKey(EdgeType.EdgeCode.BackCeiling))
        {
            EdgeType.EdgeCode bestSide = GetBestSideForRotate(lookup, false);
            if (bestSide != EdgeType.EdgeCode.Unknown)
            {
                SurfaceManager resolvedSurface = bestSide == EdgeType.EdgeCode.LeftBack ? room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL] : room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL];

                Point anchorPt = lookup[bestSide].Segment.Pt1.y < lookup[bestSide].Segment.Pt2.y ?
                    lookup[bestSide].Segment.Pt1 :
                    lookup[bestSide].Segment.Pt2;

                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawWithFixedCornerProcedures(
                    room.Surfaces[SurfaceManager.SurfaceType.BACKWALL],
                    resolvedSurface,
                    room.Surfaces[SurfaceManager.SurfaceType.CEILING],
                    lookup[EdgeType.EdgeCode.BackCeiling],
                    Proxies[EdgeType.EdgeCode.BackCeiling],
                    anchorPt,
                    dimensions,
                    6);

                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }

            List<RoomMatchProcedure> matchesAdded1 = RoomMatchProcedureFactory.NewYawSlopePushIntersectProcedures(lookup[EdgeType.EdgeCode.BackCeiling], Proxies[EdgeType.EdgeCode.BackCeiling], dimensions, 6);

            if (matchesAdded1.Count > 0)
            {
                matchers.AddRange(matchesAdded1);
            }
        }
        // bizzare side frontal view with no top -> 2 methods to target and bend
        else
        {
            bool hasLeft = lookup.ContainsKey(EdgeType.EdgeCode.LeftBack);
            bool hasRight = lookup.ContainsKey(EdgeType.EdgeCode.RightBack);

            // With both corner seams and no floor or ceiling seam, this branch adds nothing. The
            // ancillary and camera steps below still run.
            if (!hasRight && hasLeft)
            {
                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawToIntersectProcedure(lookup[EdgeType.EdgeCode.LeftBack], Proxies[EdgeType.EdgeCode.LeftBack], dimensions, 1);
                
                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }
            else if (hasRight && !hasLeft)
            {
                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawToIntersectProcedure(lookup[EdgeType.EdgeCode.RightBack], Proxies[EdgeType.EdgeCode.RightBack], dimensions, 1);
                
                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }
        }

        // after we have some seam set and our primary surface to detect is the back wall, we still have steps to ensure ancillary surfaces (the side
        // walls for example) are properly matching before we attempt to modify those surfaces.
        AddMatchersToEnsureAncillarySurfacesMatch(dimensions, SurfaceManager.SurfaceType.BACKWALL);

        // any surface that can be matched may have scale and positions that expose the matte (image) - so the next step
        // is to push the surfaces into valid positions
        AddMatchersToEnsureValidSurfaceToCameraTransforms(dimensions);

        if (matchers.Count == 0)
        {
            Debug.LogWarning("Missing seams cannot match Back wall!");
        }
    }

    /// <summary>
    /// Gets the best side to rotate a surface around from those seams that are available.
    /// </summary>
    /// <returns>The edge type code to use in a given set of calc circumstances.</returns>
    /// <param name="lookup">Lookup.</param>
    /// <param name="bestBottom">If set to <c>true</c> best bottom - check for seams that are (overall) more angled to the lower side.</param>
    private EdgeType.EdgeCode GetBestSideForRotate(Dictionary<EdgeType.EdgeCode, ImageSeam> lookup, bool bestBottom)
    {
        if (lookup.ContainsKey(EdgeType.EdgeCode.LeftBack) && lookup.ContainsKey(EdgeType.EdgeCode.RightBack))
        {
            LineSegment left = lookup[EdgeType.EdgeCode.LeftBack].Segment;
            LineSegment right = lookup[EdgeType.EdgeCode.RightBack].Segment;

            if (bestBottom)
            {
                double lefty = left.Pt1.y > left.Pt2.y ? left.Pt1.y : left.Pt2.y;
                double righty = right.Pt1.y > right.Pt2.y ? right.Pt1.y : right.Pt2.y;

                if (lefty < righty)
                {
                    return EdgeType.EdgeCode.LeftBack;
                }
            }
            else
            {
                // The ceiling case uses the endpoint with the smaller y instead. Example: left 80
                // and right 60 return LeftBack; a tie returns RightBack.
                double lefty = left.Pt1.y < left.Pt2.y ? left.Pt1.y : left.Pt2.y;
                double righty = right.Pt1.y < right.Pt2.y ? right.Pt1.y : right.Pt2.y;

                if (lefty > righty)
                {
                    return EdgeType.EdgeCode.LeftBack;
                }
            }

            return EdgeType.EdgeCode.RightBack;
        }
        else if (lookup.ContainsKey(EdgeType.EdgeCode.LeftBack))
        {
            return EdgeType.EdgeCode.LeftBack;
        }
        else if (lookup.ContainsKey(EdgeType.EdgeCode.RightBack))
        {
            return EdgeType.EdgeCode.RightBack;
        }

        return EdgeType.EdgeCode.Unknown;
    }

    private void AddMathcersForSideWall(Vector2 dimensions, SurfaceManager sideSurface)
    {
        Dictionary<EdgeType.EdgeCode, ImageSeam> lookup = TempSeamDictionary();

        SurfaceManager.SurfaceType sideType = sideSurface.surfaceType;
        EdgeType.EdgeCode hiddenSeamA = sideType == SurfaceManager.SurfaceType.LEFTWALL ? EdgeType.EdgeCode.LeftFloor : EdgeType.EdgeCode.RightFloor;
        EdgeType.EdgeCode hiddenSeamB = sideType == SurfaceManager.SurfaceType.LEFTWALL ? EdgeType.EdgeCode.LeftCeiling : EdgeType.EdgeCode.RightCeiling;
        EdgeType.EdgeCode viewSeam = sideType == SurfaceManager.SurfaceType.LEFTWALL ? EdgeType.EdgeCode.LeftBack : EdgeType.EdgeCode.RightBack;

        
        // The floor seam takes priority. When it is present but the corner seam is missing,
        // nothing is added here, and the ceiling branch is not tried.
        if (lookup.ContainsKey(hiddenSeamA) && Proxies.ContainsKey(hiddenSeamA))
        {
            if (lookup.ContainsKey(viewSeam))
            {
                Point anchorPt = lookup[viewSeam].Segment.Pt1.y > lookup[viewSeam].Segment.Pt2.y ?
                    lookup[viewSeam].Segment.Pt1 :
                    lookup[viewSeam].Segment.Pt2;

                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawWithFixedCornerProcedures(
                    room.Surfaces[SurfaceManager.SurfaceType.BACKWALL],
                    sideSurface,
                    room.Surfaces[SurfaceManager.SurfaceType.FLOOR],
                    lookup[hiddenSeamA],
                    Proxies[hiddenSeamA],
                    anchorPt,
                    dimensions,
                    12);

                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }
        }
        else if (lookup.ContainsKey(hiddenSeamB) && Proxies.ContainsKey(hiddenSeamB))
        {
            if (lookup.ContainsKey(viewSeam))
            {
                Point anchorPt = lookup[viewSeam].Segment.Pt1.y < lookup[viewSeam].Segment.Pt2.y ?
                    lookup[viewSeam].Segment.Pt1 :
                    lookup[viewSeam].Segment.Pt2;

                List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawWithFixedCornerProcedures(
                    room.Surfaces[SurfaceManager.SurfaceType.BACKWALL],
                    sideSurface,
                    room.Surfaces[SurfaceManager.SurfaceType.CEILING],
                    lookup[hiddenSeamB],
                    Proxies[hiddenSeamB],
                    anchorPt,
                    dimensions,
                    12);

                if (matchesAdded.Count > 0)
                {
                    matchers.AddRange(matchesAdded);
                }
            }
        }
        else if (lookup.ContainsKey(viewSeam) && Proxies.ContainsKey(viewSeam))
        {
            // only the corner seam is visible - fix it and then manage our hidden seams
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewYawToIntersectProcedure(lookup[viewSeam], Proxies[viewSeam], dimensions, 1);
                
            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }

            ImageSeam ANY_TOP_SEAM = new ImageSeam(new LineSegment(new Point(0, 0), new Point(0, 1), "fake-seam"), EdgeType.EdgeCode.Unknown);

            // This branch indexes the BackCeiling and BackFloor proxies without checking them, so
            // the proxy set must contain both.
            List<RoomMatchProcedure> matchesAdded1 = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.BackCeiling], dimensions, room.Surfaces[SurfaceManager.SurfaceType.CEILING]);
            
            if (matchesAdded1.Count > 0)
            {
                matchers.AddRange(matchesAdded1);
            }

            List<RoomMatchProcedure> matchesAdded2 = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.BackFloor], dimensions, room.Surfaces[SurfaceManager.SurfaceType.FLOOR]);
            
            if (matchesAdded2.Count > 0)
            {
                matchers.AddRange(matchesAdded2);
            }
        }

        // after we have some seam set for our primary surface, we still have steps to ensure ancillary surfaces
        // are properly matching before we attempt to modify those surfaces.

        AddMatchersToEnsureAncillarySurfacesMatch(dimensions, sideType);

        // any surface that can be matched may have scale and positions that expose the matte (image) - so the next step
        // is to ensure that surfaces behave properly to the matte
        AddMatchersToEnsureValidSurfaceToCameraTransforms(dimensions);

        if (matchers.Count == 0)
        {
            Debug.LogWarning("Missing side/back seam cannot match " + sideType.ToString() + " wall!");
        }
    }

    /// <summary>
    /// We need to check to make sure that any matte surfaces that remain in view (after our matching processes) are placed in a valid posistion to hide an
    /// Unwanted matte. This includes when no surface is used (at all), when a side surface is used and the seam would reveal a matte, and when the primary surface
    /// is a left or right surface so the back surface and the other surface need to hide from view.
    /// </summary>
    /// <param name="dimensions">the dimensions of the matte image</param>
    /// <param name="primarySurface">the primary surface used to help us deduce where to look for seams around a primary surface that we must also match and hide - to help calc positions</param>
    private void AddMatchersToEnsureAncillarySurfacesMatch(Vector2 dimensions, SurfaceManager.SurfaceType primarySurface)
    {
        ImageSeam ANY_TOP_SEAM = new ImageSeam(new LineSegment(new Point(0, 0), new Point(0, 1), "fake-seam"), EdgeType.EdgeCode.Unknown);
        Dictionary<EdgeType.EdgeCode, ImageSeam> lookup = TempSeamDictionary();
            
        // so far, we have attempted to match the primary surface -- now we need to ensure that we can still hide on 
        // at least 2 sides - so we use the sides matching or not to force a resolution

        if (lookup.ContainsKey(EdgeType.EdgeCode.LeftBack))
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushToIntersectProcedure(lookup[EdgeType.EdgeCode.LeftBack], Proxies[EdgeType.EdgeCode.LeftBack], dimensions, 1, SurfaceManager.SurfaceType.NONE);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }
        else if (primarySurface != SurfaceManager.SurfaceType.RIGHTWALL)
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.LeftBack], dimensions, room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL]);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            } 
        }

        if (lookup.ContainsKey(EdgeType.EdgeCode.RightBack))
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushToIntersectProcedure(lookup[EdgeType.EdgeCode.RightBack], Proxies[EdgeType.EdgeCode.RightBack], dimensions, 1, SurfaceManager.SurfaceType.NONE);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }
        else if (primarySurface != SurfaceManager.SurfaceType.LEFTWALL)
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.RightBack], dimensions, room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL]);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }

        // BACKWALL maps to the Back keys and LEFTWALL to the Left keys. Any other primary maps to
        // the Right keys.
        EdgeType.EdgeCode floorKey = primarySurface == SurfaceManager.SurfaceType.BACKWALL ? EdgeType.EdgeCode.BackFloor : 
            (primarySurface == SurfaceManager.SurfaceType.LEFTWALL ? EdgeType.EdgeCode.LeftFloor : EdgeType.EdgeCode.RightFloor);
                        
        if (lookup.ContainsKey(floorKey))
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushToIntersectProcedure(lookup[floorKey], Proxies[floorKey], dimensions, 1, SurfaceManager.SurfaceType.FLOOR);
                
            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }
        else
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[floorKey], dimensions, room.Surfaces[SurfaceManager.SurfaceType.FLOOR]);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }

        EdgeType.EdgeCode ceilingKey = primarySurface == SurfaceManager.SurfaceType.BACKWALL ? EdgeType.EdgeCode.BackCeiling :
        (primarySurface == SurfaceManager.SurfaceType.LEFTWALL ? EdgeType.EdgeCode.LeftCeiling : EdgeType.EdgeCode.RightCeiling);

        if (lookup.ContainsKey(ceilingKey))
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushToIntersectProcedure(lookup[ceilingKey], Proxies[ceilingKey], dimensions, 1, SurfaceManager.SurfaceType.CEILING);
            
            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }
        else
        {
            List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushSurfaceToHideSeamProcedure(ANY_TOP_SEAM, Proxies[ceilingKey], dimensions, room.Surfaces[SurfaceManager.SurfaceType.CEILING]);

            if (matchesAdded.Count > 0)
            {
                matchers.AddRange(matchesAdded);
            }
        }
    }

    /// <summary>
    /// Final step of the matching - pushes the side walls, the ceiling and the floor into valid positions with respect to the camera.
    /// </summary>
    /// <param name="dimensions">the dimensions of the matte image</param>
    private void AddMatchersToEnsureValidSurfaceToCameraTransforms(Vector2 dimensions)
    {
        ImageSeam ANY_TOP_SEAM = new ImageSeam(new LineSegment(new Point(0, 0), new Point(0, 1), "fake-seam"), EdgeType.EdgeCode.Unknown);

        // Appended last in both wall paths, after the intersect and hide procedures, so these
        // steps run after those surfaces have been placed. All four proxies must be present.
        List<RoomMatchProcedure> matchesAdded = RoomMatchProcedureFactory.NewPushSurfaceToValidPositionProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.LeftBack], dimensions, room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL]);
        
        if (matchesAdded.Count > 0)
        {
            matchers.AddRange(matchesAdded);
        }

        List<RoomMatchProcedure> matchesAdded1 = RoomMatchProcedureFactory.NewPushSurfaceToValidPositionProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.RightBack], dimensions, room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL]);
        
        if (matchesAdded1.Count > 0)
        {
            matchers.AddRange(matchesAdded1);
        }

        List<RoomMatchProcedure> matchesAdded2 = RoomMatchProcedureFactory.NewPushSurfaceToValidPositionProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.BackCeiling], dimensions, room.Surfaces[SurfaceManager.SurfaceType.CEILING]);
        
        if (matchesAdded2.Count > 0)
        {
            matchers.AddRange(matchesAdded2);
        }

        List<RoomMatchProcedure> matchesAdded3 = RoomMatchProcedureFactory.NewPushSurfaceToValidPositionProcedure(ANY_TOP_SEAM, Proxies[EdgeType.EdgeCode.BackFloor], dimensions, room.Surfaces[SurfaceManager.SurfaceType.FLOOR]);
        
        if (matchesAdded3.Count > 0)
        {
            matchers.AddRange(matchesAdded3);
        }
    }
    #endregion
    #region individual known seams to respond to in general seema matching system
    private void AddMatchersForSeamSet(Vector2 dimensions)
    {
        foreach (ImageSeam seam in seams)
        {
            // Seams whose code has no proxy in the room add no procedures.
            if (!Proxies.ContainsKey(seam.Code))
            {
                continue;
            }

            AddMatcherForSeam(seam, Proxies[seam.Code], dimensions);
        }
    }

    // the first seam found rotates and pushes the room, every following seam only pushes its surface to intersect
    private void AddMatcherForSeam(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions)
    {
        switch (seam.Code)
        {
            case EdgeType.EdgeCode.BackFloor:
            case EdgeType.EdgeCode.BackCeiling:
            case EdgeType.EdgeCode.LeftFloor:
            case EdgeType.EdgeCode.LeftCeiling:
            case EdgeType.EdgeCode.RightFloor:
            case EdgeType.EdgeCode.RightCeiling:
                // Only the first seam that reaches this switch, while matchers is still empty,
                // gets the yaw, slope and push set. Every later floor or ceiling seam only pushes
                // its surface to intersect. Because seams are sorted by score, the best scored
                // seam decides the rotation.
                List<RoomMatchProcedure> matchesAdded1 = matchers.Count == 0 ? 
                    RoomMatchProcedureFactory.NewYawSlopePushIntersectProcedures(seam, proxy, dimensions, 6) :
                    RoomMatchProcedureFactory.NewPushToIntersectProcedure(seam, proxy, dimensions, 1, SurfaceManager.SurfaceType.NONE);
                
                if (matchesAdded1.Count > 0)
                {
                    matchers.AddRange(matchesAdded1);
                }

                break;
            case EdgeType.EdgeCode.LeftBack:
            case EdgeType.EdgeCode.RightBack:
                // A corner seam that comes first rotates the room with a yaw-to-intersect; a later
                // one only pushes. Codes not listed in this switch add nothing.
                List<RoomMatchProcedure> matchesAdded2 = matchers.Count == 0 ? 
                    RoomMatchProcedureFactory.NewYawToIntersectProcedure(seam, proxy, dimensions, 1) :
                    RoomMatchProcedureFactory.NewPushToIntersectProcedure(seam, proxy, dimensions, 1, SurfaceManager.SurfaceType.NONE);
                
                if (matchesAdded2.Count > 0)
                {
                    matchers.AddRange(matchesAdded2);
                }

                break;
        }
    }
    #endregion
    #region utility
    private Dictionary<EdgeType.EdgeCode, ImageSeam> TempSeamDictionary()
    {
        Dictionary<EdgeType.EdgeCode, ImageSeam> lookup = new Dictionary<EdgeType.EdgeCode, ImageSeam>();
        
        foreach (ImageSeam seam in Seams)
        {
            // On a duplicate code the first seam wins and later ones are only logged. After
            // DoCategorization that is the higher scored one; a list handed in through the Seams
            // setter keeps the caller's order. Seams must not be null here, or the foreach throws.
            if (!lookup.ContainsKey(seam.Code))
            {
                lookup.Add(seam.Code, seam);
            }
            else
            {
                Debug.LogWarning("AddMatchers -> sent two seams with same code. This is a mistake!");
            }
        }

        return lookup;
    }
    #endregion

    #endregion
}
