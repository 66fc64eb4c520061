/*
 * Runs a room-matching step in time-sliced batches. Each Step call performs up to
 * iterationsPerUpdate modifier calls and reports true once a modifier signals a stop or the
 * running count reaches iterationLimit. The counter persists across calls, so each Step resumes
 * where the last batch ended. CompositeRoomMatchProcedure applies a whole list of modifiers per
 * iteration instead of one.
 */
using System.Collections.Generic;

/// <summary>
/// A collection of steps executed to transform a surface onto the image-space
/// </summary>
public class RoomMatchProcedure
{
    protected int iterationLimit = 5000;
    protected int iterationsPerUpdate = 100;
    /// <summary>
    /// Counts Modify calls over the procedure's lifetime; it is never reset.
    /// </summary>
    protected int iteration;
    protected string name = "Unknown";
    protected AbstractRoomBoxModifier modifier;

    public RoomMatchProcedure(int iterationLimit, int iterationsPerUpdate, AbstractRoomBoxModifier modifier, string name)
    {
        this.iterationLimit = iterationLimit;
        this.iterationsPerUpdate = iterationsPerUpdate;
        this.modifier = modifier;
        this.name = name;
    }

    public int IterationLimit
    {
        get
        {
            return iterationLimit;
        }
    }

    public int Iteration
    {
        get
        {
            return iteration;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    /// <summary>
    /// Falls back to Unknown when any link is null; the composite passes a null modifier, so it
    /// reports Unknown.
    /// </summary>
    public EdgeType.EdgeCode SeamCode
    {
        get
        {
            if(modifier != null && modifier.Condition != null && modifier.Condition.Target != null)
            {
                return modifier.Condition.Target.Code;
            }
            return EdgeType.EdgeCode.Unknown;
        }
    }

    /// <summary>
    /// Example with limit 5000 and 100 per update: if nothing stops early, the 50th call brings
    /// iteration to 5000 and returns true after 5000 Modify calls. A Modify that returns true ends
    /// the batch at once without advancing the counter.
    /// </summary>
    public virtual bool Step(RoomManager room)
    {
        int numIters = 0;
        // tell this edge to run its normal matching algorithm for the time step allocated
        while(numIters < iterationsPerUpdate && iteration <= iterationLimit)
        {
            bool doneModify = modifier.Modify(room);
            if(doneModify)
            {
                // returns 'done'.. don't finish the update batch, we're done!
                return true;
            }
            numIters++;
            iteration++;
        }

        if(iteration >= iterationLimit)
        {
            return true;
        }

        return false;
    }

    public override string ToString()
    {
        return string.Format("[RoomMatchProcedure: IterationLimit={0}, Iteration={1}, Name={2} (" + modifier.ToString() + "]", IterationLimit, Iteration, Name);
    }
}

public class CompositeRoomMatchProcedure : RoomMatchProcedure
{
    protected List<AbstractRoomBoxModifier> modifiers;
    public CompositeRoomMatchProcedure(List<AbstractRoomBoxModifier> modifiers, int iterationLimit, int iterationsPerUpdate, string name)
        : base(iterationLimit, iterationsPerUpdate, null, name)
    {
        this.modifiers = modifiers;
    }

    public override bool Step(RoomManager room)
    {
        int numIters = 0;
        // tell this edge to run its normal matching algorithm for the time step allocated
        while (numIters < iterationsPerUpdate && iteration <= iterationLimit)
        {
            bool doneModify = false;

            // Every modifier runs each iteration, but doneModify keeps only the last modifier's
            // result, and that result alone decides an early stop.
            foreach(AbstractRoomBoxModifier arbm in modifiers)
            {
                doneModify = arbm.Modify(room);
            }
            if (doneModify)
            {
                // returns 'done'.. don't finish the update batch, we're done!
                return true;
            }
            numIters++;
            iteration++;
        }

        if (iteration >= iterationLimit)
        {
            return true;
        }

        return false;
    }

    public override string ToString()
    {
        return string.Format("[CompositeRoomMatchProcedure]");
    }
}
