/*
 * Drives a counter slab that can be nested: a Counter whose direct parent holds a Counter hands
 * its room object selection to that top counter. Collision and distance checks run over every
 * active Counter under the top one. Scaling is a two-step protocol: InitiateCounterScaleRequest
 * saves the starting scale, then HandleCounterScaleBy turns centimetre deltas into multipliers of
 * that saved scale, clamps to minimum sizes and retiles the texture. Lifting refits the optional
 * base under the slab. GetCounterStates and ResetCounterStates snapshot and restore scales across
 * the group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

public class Counter : RoomObject
{
    public Transform         CounterBase;
    public List<CounterEdge> CounterEdges;

    public CounterConstants.CounterType Type;

    /// <summary>
    /// These are set by InitiateCounterScaleRequest and are the baseline that HandleCounterScaleBy
    /// and CmScaleVectorToMultiplicationVector scale from.
    /// </summary>
    protected Vector3 savedCounterLocalScale;
    protected Vector3 savedCounterWorldScale;
    /// <summary>
    /// Both are cached on first use and not refreshed afterwards, so later reparenting or added
    /// child counters are not picked up.
    /// </summary>
    protected Counter topCounter;
    protected Counter[] allCounters;

    /// <summary>
    /// Found by a scene-wide search the first time floating icons are toggled.
    /// </summary>
    private CounterEditorViewComponent CounterEditorViewComponent;

    public override RoomObjectSelection CurrentRoomObjectSelection
    {
        get
        {
            // A child counter stores no selection of its own: reads and writes go to the top
            // counter.
            if (TopCounter != this)
            {
                return TopCounter.CurrentRoomObjectSelection;
            }

            return base.CurrentRoomObjectSelection;
        }

        set
        {
            if (TopCounter != this)
            {
                TopCounter.CurrentRoomObjectSelection = value;
            }
            else
            {
                base.CurrentRoomObjectSelection = value;
            }
        }
    }

    public override RoomObjectItem RoomObjectItem
    {
        get
        {
            // Builds the item that describes this counter. Non-rectangular types need a
            // CompositeCounter on the same object. ROUNDEDGE reads SubCounters[0] and [1],
            // WATERFALL and LSHAPE read [0], and each child gets a fixed Id and shares the
            // parent's selection.
            RoomObjectItem roomObjectItem = new RoomObjectItem
            {
                RoomObjectSelection = CurrentRoomObjectSelection,
                OptionalItemsVisible = BaseOn
            };

            CounterConstants.CounterType counterType = this.CurrentRoomObjectSelection.GeometryDefinition.AsCounterType();

            if (counterType != CounterConstants.CounterType.RECTANGULAR)
            {
                CompositeCounter compositeCounter = GetComponent<CompositeCounter>();
                roomObjectItem.Children = new List<RoomObjectItem>();

                if (counterType == CounterConstants.CounterType.ROUNDEDGE)
                {
                    RoomObjectItem leftRoundCounterItem = new RoomObjectItem
                    {
                        Id = "counterRoundLeft",
                        Transform = new TransformItem().Apply(compositeCounter.SubCounters[0].transform),
                        RoomObjectSelection = CurrentRoomObjectSelection
                    };
                    roomObjectItem.Children.Add(leftRoundCounterItem);

                    RoomObjectItem rightRoundCounterItem = new RoomObjectItem
                    {
                        Id = "counterRoundRight",
                        Transform = new TransformItem().Apply(compositeCounter.SubCounters[1].transform),
                        RoomObjectSelection = CurrentRoomObjectSelection
                    };
                    roomObjectItem.Children.Add(rightRoundCounterItem);
                }
                else if (counterType == CounterConstants.CounterType.WATERFALL)
                {
                    RoomObjectItem waterfallItem = new RoomObjectItem
                    {
                        Id = "waterfall",
                        Transform = new TransformItem().Apply(compositeCounter.SubCounters[0].transform),
                        RoomObjectSelection = CurrentRoomObjectSelection
                    };
                    roomObjectItem.Children.Add(waterfallItem);
                }
                else if (counterType == CounterConstants.CounterType.LSHAPE)
                {
                    RoomObjectItem waterfallItem = new RoomObjectItem
                    {
                        Id = "counterExtendable",
                        Transform = new TransformItem().Apply(compositeCounter.SubCounters[0].transform),
                        RoomObjectSelection = CurrentRoomObjectSelection
                    };
                    roomObjectItem.Children.Add(waterfallItem);
                }
            }

            // The counter's own transform is applied after the child items are built.
            roomObjectItem.Transform = new TransformItem().Apply(this.transform);

            return roomObjectItem;
        }
    }


    public virtual bool BaseOn
    {
        get
        {
            if (CounterBase != null)
            {
                // Reports whether the base object itself is active. A counter without a base
                // always reads as off, and setting it does nothing.
                return CounterBase.gameObject.activeSelf;
            }

            return false;
        }
        set
        {
            if (CounterBase != null)
            {
                CounterBase.gameObject.SetActive(value);
            }
        }
    }

    public Material Material
    {
        get
        {
            // Unity's Renderer.material returns this renderer's own material instance, so changes
            // here affect only this counter.
            return this.GetComponent<Renderer>().material;
        }
        set
        {
            this.GetComponent<Renderer>().material = value;
        }
    }

    public override void SetScale(Vector3 newLocalScale)
    {
        base.SetScale(newLocalScale);
        // Each edge follows only the new x scale of the slab.
        foreach (var counterEdge in CounterEdges)
        {
            counterEdge.SetScaleX(newLocalScale);
        }
    }

    public virtual void SetReflectionAnchorOverride(ReflectionProbe reflectionProbeAnchor)
    {
        // The anchor must be non-null because its transform is read directly. Each edge is
        // anchored to the same probe.
        this.GetComponent<Renderer>().probeAnchor = reflectionProbeAnchor.transform;
        foreach (var counterEdge in CounterEdges)
        {
            counterEdge.SetReflectionAnchorOverride(reflectionProbeAnchor);
        }
    }

    public void InitiateCounterScaleRequest()
    {
        // Must run before a series of HandleCounterScaleBy calls, because those scale from the
        // values saved here.
        savedCounterLocalScale = transform.localScale;
        savedCounterWorldScale = transform.lossyScale;
    }

    public virtual void HandleCounterScaleBy(Vector3 scaleByAmount)
    {
        // The centimetre delta becomes a multiplier of the saved scale, for example 1.2 for a 20
        // cm widening of a 100 cm counter when the cm-to-scene factor is 1.
        scaleByAmount = CmScaleVectorToMultiplicationVector(scaleByAmount);

        // Counters without penetration detectors are not resized at all.
        if (PenetrationDetectors == null || PenetrationDetectors.Count == 0)
        {
            return;
        }

        Vector3 counterScale = transform.localScale;
        // Scaling from the saved baseline rather than the current scale keeps repeated calls
        // during one drag from compounding.
        float newWidth = savedCounterLocalScale.x * scaleByAmount.x;
        float newDepth = savedCounterLocalScale.z * scaleByAmount.z;

        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        // With TakeRoomScaleIntoAccount off, the factor is 1, so the minimum sizes are used as
        // they stand.
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        CounterSettings counterSettings = Singleton<ProjectEditor>.Instance.DefaultCounterSettings;
        // Example: MinCounterWidth 60 with a factor of 2 keeps the local width at 30 or more.
        newWidth = Mathf.Max(newWidth, counterSettings.MinCounterWidth / modelScaleToRoomScale);
        newDepth = Mathf.Max(newDepth, counterSettings.MinCounterDepth / modelScaleToRoomScale);

        // Height (y) keeps its current value, and only width and depth change.
        Vector3 localScale = new Vector3(newWidth, counterScale.y, newDepth);
        transform.localScale = localScale;
        ResizeCounterTexture();
    }

    public List<CounterScaleState> GetCounterStates()
    {
        List<CounterScaleState> list = new List<CounterScaleState>();

        // Snapshots the scale of every counter in the group, so a rejected edit can be undone with
        // ResetCounterStates.
        foreach (var counter in AllCounters)
        {
            list.Add(new CounterScaleState
            {
                counter = counter,
                localScale = counter.transform.localScale,
            });
        }

        return list;
    }

    public void ResetCounterStates(List<CounterScaleState> scaleStates)
    {
        foreach (var scaleState in scaleStates)
        {
            // Each restored counter is retiled, because texture scale depends on local scale.
            scaleState.counter.transform.localScale = scaleState.localScale;
            scaleState.counter.ResizeCounterTexture();
        }
    }

    public struct CounterScaleState
    {
        public Counter counter;
        public Vector3 localScale;
    }

    protected Vector3 CmScaleVectorToMultiplicationVector(Vector3 scaleVector)
    {
        // Each axis becomes 1 + factor × delta / saved world scale. Example: factor 1, delta x 20
        // and saved world x 100 give 1.2.
        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        Vector3 newScaleVector = Vector3.one; //we want to make it a new class and we want the default value for all the parts that are not changed, to be 1 so that Vector3.multiply would work
        newScaleVector.x = 1 + modelScaleToRoomScale * scaleVector.x / savedCounterWorldScale.x;
        newScaleVector.y = 1 + modelScaleToRoomScale * scaleVector.y / savedCounterWorldScale.y;
        newScaleVector.z = 1 + modelScaleToRoomScale * scaleVector.z / savedCounterWorldScale.z;
        return newScaleVector;
    }

    public virtual void SetTexture(Texture2D texture, float glossiness)
    {
        Material material = Material;
        material.mainTexture = texture;
        // The glossiness goes to the shader's "_Glossiness" float, and the edges get the same
        // texture and gloss before retiling.
        material.SetFloat("_Glossiness", glossiness);

        SetCounterEdgeTextures(texture, glossiness);
        SetTextureScale();
    }

    public virtual void SetMaterial(RoomObjectSelection roomObjectSelection, Texture2D texture, Color color)
    {
        // Only the selection's material and the color are used. The material arrives through a
        // callback, with the same destroyed-object guard as elsewhere.
        Singleton<ProjectEditor>.Instance.TreatmentApplicationCache.MaterialForRoomObjectSelection(
            roomObjectSelection, proceduralMaterial =>
            {
                if (this == null)
                {
                    return;
                }

                this.Material = proceduralMaterial;
                // The color is applied after assignment so that it tints the newly delivered
                // material.
                this.Material.color = color;
            });
    }

    protected void SetCounterEdgeTextures(Texture2D texture, float glossiness)
    {
        foreach (var counterEdge in CounterEdges)
        {
            counterEdge.SetTexture(texture, glossiness);
        }
    }

    public virtual void ResizeCounterTexture()
    {
        // Virtual so that CompositeCounter can also resize its sub-counters.
        this.SetTextureScale();
    }

    private void SetTextureScale()
    {
        // Retiling is skipped when there is no selection, definition or texture. This also keeps
        // ResizeCounterEdgeTextures from running without a texture size on this path.
        if (this.CurrentRoomObjectSelection == null || this.CurrentRoomObjectSelection.RoomObjectDefinition() == null ||
            this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture == null)
            return;

        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        // Example: factor 1, local z 120 and a texture width of 60 give a U scale of 2, so the
        // texture repeats twice across the depth.
        Vector2 newMainTextureScale = new Vector2(
            modelScaleToRoomScale * transform.localScale.z / this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Width.GetValueOrDefault(),
            modelScaleToRoomScale * transform.localScale.x / this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Length.GetValueOrDefault()
        );

        Material.mainTextureScale = newMainTextureScale;

        Vector2 newMainTextureOffset = Vector2.zero;
        // Centring offset: a scale of 2 gives -0.5, so the repeats stay symmetric about the
        // middle.
        newMainTextureOffset.x = 0.5f * (1 - newMainTextureScale.x);
        newMainTextureOffset.y = 0.5f * (1 - newMainTextureScale.y);
        Material.mainTextureOffset = newMainTextureOffset;

        this.ResizeCounterEdgeTextures();
    }

    protected void ResizeCounterEdgeTextures()
    {
        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        // This is the same tiling as the slab's, so the edges' pattern matches the top surface.
        Vector2 newTextureScale = new Vector2(
            modelScaleToRoomScale * transform.localScale.z / this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Width.GetValueOrDefault(), 
            modelScaleToRoomScale * transform.localScale.x / this.CurrentRoomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Length.GetValueOrDefault()
        );

        foreach (var counterEdge in CounterEdges)
        {
            counterEdge.ResizeTexture(transform.localScale, newTextureScale, this.CurrentRoomObjectSelection);
        }
    }

    public virtual void ApplyScaleAndInsetToCounterBase(Vector3 floorLocalPosition)
    {
        float modelScaleToRoomScale = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (!Singleton<ProjectEditor>.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
        {
            modelScaleToRoomScale = 1;
        }

        CounterSettings counterSettings = Singleton<ProjectEditor>.Instance.DefaultCounterSettings;

        // Inset ratios: local x 2.0 with an inset of 0.2 gives 0.9, so the base covers 90% of the
        // width.
        float widthScale = (transform.localScale.x - counterSettings.DefaultCounterBaseInset) / transform.localScale.x;
        float depthScale = (transform.localScale.z - counterSettings.DefaultCounterBaseInset) / transform.localScale.z;
        // The base's y scale is lift / liftConstant. For example, a thickness of 3, a factor of 1
        // and a 30-unit lift give a y scale of 10.
        float liftConstant = counterSettings.DefaultCounterThickness / modelScaleToRoomScale;
        float flippedLift = base.transform.localPosition.y - floorLocalPosition.y;

        Vector3 localScale = new Vector3(widthScale, flippedLift / liftConstant, depthScale);
        if (CounterBase != null)
        {
            CounterBase.localScale = localScale;
        }
    }

    public override bool HandleLiftRequest(Vector3 floorLocalPosition, float deltaLift, Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        bool didSucceed = base.HandleLiftRequest(floorLocalPosition, deltaLift, surfaces);

        // The base and the texture are refitted only when the lift was accepted, so a rejected
        // lift leaves them unchanged.
        if (didSucceed)
        {
            ApplyScaleAndInsetToCounterBase(floorLocalPosition);
            ResizeCounterTexture();
        }

        return didSucceed;
    }

    public override bool IsPenetratingSurfaces(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, out Vector3 correctionVector)
    {
        // On each axis it keeps the component with the largest magnitude across all counters. For
        // example, x values of 0.2 and -0.5 keep -0.5. With no counters the result is zero.
        correctionVector = new Vector3();
        foreach (var item in this.AllCounters)
        {
            Vector3 itemVector = item.GetPenetrationVector(surfaces);

            correctionVector.x = Mathf.Abs(itemVector.x) > Mathf.Abs(correctionVector.x) ? itemVector.x : correctionVector.x;
            correctionVector.y = Mathf.Abs(itemVector.y) > Mathf.Abs(correctionVector.y) ? itemVector.y : correctionVector.y;
            correctionVector.z = Mathf.Abs(itemVector.z) > Mathf.Abs(correctionVector.z) ? itemVector.z : correctionVector.z;
        }

        // Residual float noise below this threshold does not count as penetration.
        float epsilon = 0.0001f;

        bool isFinalPenetratingValue = Mathf.Abs(correctionVector.x) > epsilon ||
                                       Mathf.Abs(correctionVector.y) > epsilon ||
                                       Mathf.Abs(correctionVector.z) > epsilon;

        return isFinalPenetratingValue;
    }

    public override Vector3 GetShortestDistanceToSurface(SurfaceManager surface)
    {
        Vector3 shortestDistance = Vector3.zero;
        // The first counter's result is always taken, and after that only smaller magnitudes
        // replace it. With no counters the result is Vector3.zero.
        bool hasAlreadySet = false;

        foreach (var item in this.AllCounters)
        {
            Vector3 itemShortestDistance = item.CalculateShortestDistanceToSurface(surface);
            if (!hasAlreadySet || itemShortestDistance.magnitude < shortestDistance.magnitude)
            {
                hasAlreadySet = true;
                shortestDistance = itemShortestDistance;
            }
        }

        return shortestDistance;
    }

    public Counter TopCounter
    {
        get
        {
            if (topCounter == null)
            {
                // Only the direct parent is checked, so a counter two levels down treats its
                // parent as the top.
                if (transform.parent != null && transform.parent.gameObject.GetComponent<Counter>() != null)
                {
                    this.topCounter = transform.parent.gameObject.GetComponent<Counter>();
                }
                else
                {
                    this.topCounter = this;
                }
            }

            return this.topCounter;
        }
    }

    protected override void LoadContents()
    {
        // Counters have no contents to fetch, so they are marked as loaded at once.
        LoadState = ContentState.Loaded;
    }

    protected Counter[] AllCounters
    {
        get
        {
            if (allCounters == null)
            {
                // Unity's GetComponentsInChildren includes the top counter itself and, by default,
                // only active objects.
                allCounters = TopCounter.GetComponentsInChildren<Counter>();
            }
            return allCounters;
        }
    }

    public override void SetSemiTransparent(float alpha)
    {
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            foreach (var material in renderer.materials)
            {
                // Base materials are held at a fixed alpha of 0.6, whatever alpha is requested.
                // Contains also matches instance copies whose names have a suffix.
                if (material.name.Contains("CounterBaseMaterial"))
                {
                    material.SetSemiTransparent(0.6f);
                }
                else
                {
                    material.SetSemiTransparent(alpha);
                }
            }
        }
    }

    protected override void SetFloatingIconsActive(bool Value)
    {
        // Unity treats a destroyed object as false here, so the search runs again if the cached
        // component is gone.
        if (!this.CounterEditorViewComponent)
        {
            this.CounterEditorViewComponent = UnityEngine.Object.FindObjectOfType<CounterEditorViewComponent>();
        }

        if (this.CounterEditorViewComponent)
        {
            this.CounterEditorViewComponent.FloatingIconsTracker.gameObject.SetActive(Value);
        }
    }
}
