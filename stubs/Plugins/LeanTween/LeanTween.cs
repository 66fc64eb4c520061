// Stand-in for LeanTween: tweens and delayed calls run by the Update of a hidden "~LeanTween"
// object on the frame loop, on simulated time. Each update adds the frame's time to the tweens made
// before it (one made by a callback of this update starts with the next); a delayed call runs its
// action in the update by which its delay has passed, a tween moves its value over its time, ends on
// the end value and then calls setOnComplete's action. cancel drops an object's tweens; a tween
// whose object is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    private static LeanTween runner;

    private readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(new LTDescr(null, delayTime, null, callback));
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(new LTDescr(gameObject, delayTime, null, callback));
    }

    public static void cancel(GameObject gameObject)
    {
        if (runner == null)
        {
            return;
        }
        foreach (LTDescr tween in runner.tweens)
        {
            if (tween.IsOn(gameObject))
            {
                tween.Cancel();
            }
        }
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, time, () => ratio => callOnUpdate(from + (to - from) * ratio), null));
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = null;
        tween = new LTDescr(gameObject, time, () => ratio => tween.ReportColor(Color.Lerp(from, to, ratio)), null);
        return Add(tween);
    }

    // Moves the anchored position.
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(new LTDescr(rectTrans.gameObject, time, () =>
        {
            Vector3 from = rectTrans.anchoredPosition3D;
            return ratio => rectTrans.anchoredPosition3D = from + (to - from) * ratio;
        }, null));
    }

    // Changes sizeDelta.
    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Add(new LTDescr(rectTrans.gameObject, time, () =>
        {
            Vector2 from = rectTrans.sizeDelta;
            return ratio => rectTrans.sizeDelta = from + (to - from) * ratio;
        }, null));
    }

    // Fades the alpha of the object's UI graphic (Image, RawImage, Text ...).
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Add(new LTDescr(rectTrans.gameObject, time, () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            if (graphic == null)
            {
                return null;
            }
            float from = graphic.color.a;
            return ratio =>
            {
                Color color = graphic.color;
                color.a = from + (to - from) * ratio;
                graphic.color = color;
            };
        }, null));
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (runner == null)
        {
            // Unlike LeanTween, which keeps its object across scene loads, this stub never calls
            // DontDestroyOnLoad, so a single-mode scene load destroys the runner with its pending
            // tweens; the next Add makes a new one.
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        runner.tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (LTDescr tween in tweens.ToArray())
        {
            tween.Step(deltaTime);
        }
        tweens.RemoveAll(tween => tween.Finished);
    }
}
