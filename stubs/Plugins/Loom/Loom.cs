// Stand-in for Loom: a queue of actions run on the main thread by the Update of a hidden "Loom"
// object. Each update adds the frame's time to the actions queued before it and runs, in the order
// they were queued, those whose delay has passed on simulated time (an action queued by one of them
// waits for the next update). Queueing is thread-safe.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    // Frame times are sums of 1/30 s in float; this keeps "0.1 s" at three frames.
    private const float TimeTolerance = 1e-4f;

    private static Loom current;

    private readonly List<QueuedAction> queue = new List<QueuedAction>();

    private sealed class QueuedAction
    {
        public Action Action;
        public float Delay;
        public float Waited;
    }

    public static void Initialize()
    {
        if (current == null)
        {
            current = new GameObject("Loom").AddComponent<Loom>();
        }
    }

    public static void QueueOnMainThread(Action action, float time)
    {
        Initialize();
        Loom loom = current;
        lock (loom.queue)
        {
            loom.queue.Add(new QueuedAction { Action = action, Delay = time });
        }
    }

    private void Update()
    {
        List<Action> due = new List<Action>();
        lock (queue)
        {
            foreach (QueuedAction item in queue.ToArray())
            {
                item.Waited += Time.deltaTime;
                if (item.Waited >= item.Delay - TimeTolerance)
                {
                    queue.Remove(item);
                    due.Add(item.Action);
                }
            }
        }
        foreach (Action action in due)
        {
            action();
        }
    }
}
