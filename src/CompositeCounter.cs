/*
 * Builds a counter from a main slab plus sub-counters, and forwards base visibility, scaling, base
 * inset, texturing and reflection anchoring to each sub-counter. Every entry in SubCounters must
 * be a SubCounter, because most of these loops cast each element. Scale changes pass the slab's
 * scale from before and after the base call, so sub-counters can follow the slab's change. Texture
 * scale is computed once for the slab and handed down so the pieces tile alike. Edge textures are
 * resized last.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.Rendering;

public class CompositeCounter : Counter
{
    public List<Counter> SubCounters;

    public bool InsetBase;

    public override bool BaseOn
    {
        get { return base.BaseOn; }
        set
        {
            // The sub-counters' bases are switched first, then the slab's own base.
            foreach (var subCounter in SubCounters)
            {
                subCounter.BaseOn = value;
            }

            base.BaseOn = value;
        }
    }

    public override void SetScale(Vector3 newLocalScale)
    {
        // The base call scales the slab and its edges, and each sub-counter then adapts only its x
        // scale.
        base.SetScale(newLocalScale);
        foreach (SubCounter subCounter in SubCounters)
        {
            subCounter.SetScaleX(newLocalScale);
        }
    }

    public override void HandleCounterScaleBy(Vector3 scaleByAmount)
    {
        // The scale is captured before the base call changes it, so each sub-counter receives both
        // the old and the new slab scale.
        Vector3 oldLocalScale = transform.localScale;
        base.HandleCounterScaleBy(scaleByAmount);

        foreach (SubCounter subCounter in SubCounters)
        {
            // A depth change takes precedence: if both z and x are nonzero, only the z request is
            // sent. If the base call returned early, the old and new scales are equal.
            if (scaleByAmount.z != 0)
            {
                subCounter.HandleCounterScaleZRequest(oldLocalScale, transform.localScale);
            }
            else if (scaleByAmount.x != 0)
            {
                subCounter.HandleCounterScaleXRequest(oldLocalScale, transform.localScale);
            }
        }
    }

    public override void ApplyScaleAndInsetToCounterBase(Vector3 floorLocalPosition)
    {
        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        CounterSettings counterSettings = Singleton<ProjectEditor>.Instance.DefaultCounterSettings;

        // Example: local z 2.0 with an inset of 0.1 gives a depthScale of 0.95, so the base spans
        // 95% of the slab's depth.
        float depthScale = (transform.localScale.z - counterSettings.DefaultCounterBaseInset) / transform.localScale.z;
        float widthScale = (transform.localScale.x - counterSettings.DefaultCounterBaseInset) / transform.localScale.x;
        float liftConstant = counterSettings.DefaultCounterThickness / modelScaleToRoomScale;
        // This is the slab's height above the floor. Divided by liftConstant, it becomes the
        // base's y scale.
        float flippedLift = base.transform.localPosition.y - floorLocalPosition.y;

        if (CounterBase != null)
        {
            // Without InsetBase the base keeps its current width scale, and only height and depth
            // are refitted.
            float finalWidthScale = CounterBase.localScale.x;
            if (InsetBase)
            {
                finalWidthScale = widthScale;
            }

            Vector3 localScale = new Vector3(finalWidthScale, flippedLift / liftConstant, depthScale);
            CounterBase.localScale = localScale;
        }

        // In a CompositeCounter we want to find the "width"/scale in the z-axis and inset the other
        // base to fit that, and deal then with calculating the scale in the x.
        float compositeScale = depthScale / widthScale;
        // Since compositeScale is depthScale / widthScale, this sets widthScale equal to
        // depthScale. For example, width 0.9 and depth 0.95 give 0.95 on both axes, so
        // sub-counters get the same inset on x as on z.
        widthScale = widthScale * compositeScale;

        Vector3 compositeLocalScale = new Vector3(widthScale, flippedLift / liftConstant, depthScale);

        foreach (SubCounter subCounter in SubCounters)
        {
            subCounter.ApplyScaleAndInsetToCounterBase(floorLocalPosition, compositeLocalScale);
        }
    }

    public override void ResizeCounterTexture()
    {
        Material material = GetComponent<Renderer>().material;
        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        // Depth (z) is tiled against the texture's width and width (x) against its length. Missing
        // sizes read as 0 through GetValueOrDefault.
        Vector2 newMainTextureScale = new Vector2(
            modelScaleToRoomScale * transform.localScale.z /
                this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Width.GetValueOrDefault(),
            modelScaleToRoomScale * transform.localScale.x /
                this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Length.GetValueOrDefault());

        material.mainTextureScale = newMainTextureScale;

        Vector2 newMainTextureOffset = Vector2.zero;
        // The offset keeps the texture centred: a scale of 0.5 gives an offset of 0.25, and a
        // scale of 2 gives -0.5.
        newMainTextureOffset.x = 0.5f * (1 - newMainTextureScale.x);
        newMainTextureOffset.y = 0.5f * (1 - newMainTextureScale.y);
        material.mainTextureOffset = newMainTextureOffset;

        foreach (SubCounter subCounter in SubCounters)
        {
            // Sub-counters get the slab's scale and texture scale so their tiling lines up with
            // the slab's.
            subCounter.ResizeCounterTexture(transform.localScale, newMainTextureScale, this.CurrentRoomObjectSelection);
        }

        ResizeCounterEdgeTextures();
    }

    public override void SetTexture(Texture2D texture, float glossiness)
    {
        Material material = GetComponent<Renderer>().material;
        material.mainTexture = texture;
        material.SetFloat("_Glossiness", glossiness);

        foreach (SubCounter subCounter in SubCounters)
        {
            // Sub-counters receive the texture scale as it was before resizing. The
            // ResizeCounterTexture call below then recomputes it and sends it to them again.
            subCounter.SetTexture(transform.localScale, texture, material.mainTextureScale, this.CurrentRoomObjectSelection, glossiness);
        }

        SetCounterEdgeTextures(texture, glossiness);

        ResizeCounterTexture();
    }

    public override void SetReflectionAnchorOverride(ReflectionProbe reflectionProbeAnchor)
    {
        base.SetReflectionAnchorOverride(reflectionProbeAnchor);
        foreach (SubCounter subCounter in SubCounters)
        {
            // The slab's renderer and edges are anchored by the base call, and each sub-counter is
            // anchored afterwards.
            subCounter.SetReflectionAnchorOverride(reflectionProbeAnchor);
        }
    }
}
