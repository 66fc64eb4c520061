/*
 * Pairs a surface model with a scene object instantiated from a prefab and keeps the object's
 * transform, material and tiling in step with the model. SetSurfaceTreatmentApplication assigns a
 * treatment and marks the representation dirty. ApplySurfaceTreatementToSurfaceObject turns that
 * treatment into a tiled material through the project editor's treatment cache.
 * PlaceReflectionProbe positions the child probe relative to the camera, and Unload releases the
 * pattern, the material and the object.
 */
using System;
using UnityEngine;

public class SurfaceRepresentation : ScriptableObject
{
    public float TextureRotation;

    Material originalSurfaceMaterial;
    bool isDirty;
    GameObject surfaceObject;
    IO.Swagger.Model.Surface surface;
    protected float cmPerSceneUnit = 1f;

    /// <summary>
    /// The object is parented, placed from the model's transform and put on surfaceLayer. Its
    /// material at this point is remembered, so later treatment swaps never destroy it. The prefab
    /// needs a MeshRenderer.
    /// </summary>
    public static SurfaceRepresentation CreateInstance(IO.Swagger.Model.Surface representedSurface, GameObject surfaceObjectPrefab, Transform surfaceObjectParent, float cmPerSceneUnit, int surfaceLayer = 0)
    {
        SurfaceRepresentation representation = ScriptableObject.CreateInstance<SurfaceRepresentation>();
        representation.surface = representedSurface;
        representation.surfaceObject = Instantiate<GameObject>(surfaceObjectPrefab);
        representation.surfaceObject.transform.parent = surfaceObjectParent;
        representation.surface.Transform.ApplyToTransform(representation.surfaceObject.transform);
        representation.originalSurfaceMaterial = representation.surfaceObject.GetComponent<MeshRenderer>().material;
        representation.cmPerSceneUnit = cmPerSceneUnit;
        representation.surfaceObject.layer = surfaceLayer;
        return representation;
    }

    public GameObject SurfaceObject
    {
        get { return surfaceObject; }
    }

    public bool IsDirty
    {
        get { return isDirty; }
    }

    public void PlaceReflectionProbe(Transform cameraTransform)
    {
        ReflectionProbe reflectionProbe = SurfaceObject.GetComponentInChildren<ReflectionProbe>();
        if (reflectionProbe != null)
        {
            Vector3 cameraPosition = cameraTransform.position;
            Vector3 surfaceNormal = SurfaceObject.transform.up;
            surfaceNormal.Normalize();
            Vector3 towardSurface = -surfaceNormal;
            // A dot product of 0.98 or more means the camera looks within about 11.5 degrees of
            // the surface normal. In that case the probe and its updater are destroyed, but only
            // when an updater exists.
            float facing = Vector3.Dot(cameraTransform.forward.normalized, surfaceNormal);
            if (facing >= 0.98f)
            {
                ReflectionProbeUpdater probeUpdater = SurfaceObject.GetComponentInChildren<ReflectionProbeUpdater>();
                if (probeUpdater != null)
                {
                    Destroy(probeUpdater);
                    Destroy(reflectionProbe);
                }
            }
            else
            {
                Plane surfacePlane = new Plane(surfaceNormal, SurfaceObject.transform.position);
                // The ray runs from the camera against the normal and hits only if the camera lies
                // on the side the normal points to.
                Ray cameraRay = new Ray(cameraPosition, towardSurface);
                float hitDistance;
                if (surfacePlane.Raycast(cameraRay, out hitDistance))
                {
                    float cmToSceneUnit = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
                    // The offset setting is divided by the view's cmToSceneUnit and added beyond
                    // the hit, so the probe sits behind the surface. A setting of 50 with a factor
                    // of 100 places it 0.5 units past the hit point.
                    float offsetDistance = Singleton<ProjectEditor>.Instance.Settings.WallReflectionOffsetDistance / cmToSceneUnit;
                    reflectionProbe.transform.position = cameraRay.GetPoint(hitDistance + offsetDistance);
                    reflectionProbe.intensity = Singleton<ProjectEditor>.Instance.Settings.WallReflectionProbeIntensity;
                }
                else
                {
                    Debug.LogError("Could not find hit point for camera/wall raycast! " + SurfaceObject.name);
                }
            }
        }
        else
        {
            Debug.LogError("Could not find Reflection Probe as child of " + SurfaceObject.name);
        }
    }

    public void SetSurfaceTreatmentApplication(IO.Swagger.Model.SurfaceTreatmentApplication newApplication)
    {
        // A null model or null application leaves the surface and the dirty flag unchanged.
        if (Surface != null && newApplication != null)
        {
            Surface.SurfaceTreatmentApplication = newApplication.ShallowCopy() as IO.Swagger.Model.SurfaceTreatmentApplication;
            isDirty = true;
        }
    }

    public IO.Swagger.Model.Surface Surface
    {
        get { return surface; }
    }

    public void ReapplySurfaceTransform()
    {
        Surface.Transform.ApplyToTransform(SurfaceObject.transform);
    }

    public void ApplySurfaceTreatementToSurfaceObject(Action<bool> surfaceTileComplete = null)
    {
        if (Surface.SurfaceTreatmentApplication != null && Surface.SurfaceTreatmentApplication.SurfaceTreatmentVariation != null)
        {
            // The material arrives through the cache callback, so the rest runs later. If the
            // pattern or material is missing, the last undo step is undone and the callback
            // receives false.
            Singleton<ProjectEditor>.Instance.TreatmentApplicationCache.MaterialForTreatment(Surface.SurfaceTreatmentApplication, (ProceduralMaterial newMaterial) =>
            {
                Surface.SurfaceTreatmentApplication.Pattern = Singleton<ProjectEditor>.Instance.TreatmentApplicationCache.GetPatternData(Surface.SurfaceTreatmentApplication);
                if (Surface.SurfaceTreatmentApplication.Pattern == null || newMaterial == null)
                {
                    Debug.LogWarning("Failed to apply surface treatment application. Pattern data or material null for " + Surface.SurfaceTreatmentApplication.Product.FriendlyName);
                    Singleton<ProjectEditor>.Instance.UndoManager.Undo(null);
                    if (surfaceTileComplete != null)
                    {
                        surfaceTileComplete(false);
                    }
                    return;
                }

                // The X and Z scales are set to the larger of the two. For cmPerSceneUnit 1, a
                // scale of 3 and a pattern 30 cm wide, xTile is 1 * 10 * 3 / 30 = 1.
                Vector3 localScale = SurfaceObject.transform.localScale;
                if (localScale.x > localScale.z)
                {
                    SurfaceObject.transform.localScale = new Vector3(localScale.x, localScale.y, localScale.x);
                }
                else
                {
                    SurfaceObject.transform.localScale = new Vector3(localScale.z, localScale.y, localScale.z);
                }

                float xTile = cmPerSceneUnit * 10f * SurfaceObject.transform.localScale.x / Surface.SurfaceTreatmentApplication.Pattern.SizeInCm.Width.GetValueOrDefault();
                float yTile = cmPerSceneUnit * 10f * SurfaceObject.transform.localScale.z / Surface.SurfaceTreatmentApplication.Pattern.SizeInCm.Length.GetValueOrDefault();
                UpdateSurfaceTreatmentApplication(newMaterial, xTile, yTile);
                if (surfaceTileComplete != null)
                {
                    surfaceTileComplete(true);
                    // The dirty flag is cleared only when a callback is supplied; without one, the
                    // surface stays dirty after a successful apply.
                    isDirty = false;
                }
            });
        }
        else if (surfaceTileComplete != null)
        {
            surfaceTileComplete(true);
            isDirty = false;
        }
    }

    void UpdateSurfaceTreatmentApplication(ProceduralMaterial material, float xTile = 1f, float yTile = 1f)
    {
        MeshRenderer meshRenderer = SurfaceObject.GetComponent<MeshRenderer>();
        if (meshRenderer.material != null && meshRenderer.material != originalSurfaceMaterial)
        {
            Destroy(meshRenderer.material);
        }
        meshRenderer.material = material;
        // The assigned material is read back as a ProceduralMaterial, and the cast fails for any
        // other kind.
        ProceduralMaterial appliedMaterial = (ProceduralMaterial)meshRenderer.material;
        if (appliedMaterial.HasProperty("_Rotation"))
        {
            appliedMaterial.SetFloat("_Rotation", Surface.SurfaceTreatmentApplication.TileRotation.GetValueOrDefault());
        }

        Vector2 tileScale = new Vector2(xTile, yTile);
        // The offset is 1 minus the tile count, so 2 tiles give an offset of -1. The same scale
        // and offset go to the main, bump, metallic-gloss and occlusion maps.
        Vector2 tileOffset = new Vector2(1f - xTile, 1f - yTile);
        appliedMaterial.mainTextureScale = tileScale;
        appliedMaterial.mainTextureOffset = tileOffset;
        appliedMaterial.SetTextureScale("_BumpMap", tileScale);
        appliedMaterial.SetTextureOffset("_BumpMap", tileOffset);
        appliedMaterial.SetTextureScale("_MetallicGlossMap", tileScale);
        appliedMaterial.SetTextureOffset("_MetallicGlossMap", tileOffset);
        appliedMaterial.SetTextureScale("_OcclusionMap", tileScale);
        appliedMaterial.SetTextureOffset("_OcclusionMap", tileOffset);
    }

    public void UnloadSurfaceTreatment()
    {
        if (Surface != null && Surface.SurfaceTreatmentApplication != null)
        {
            Surface.SurfaceTreatmentApplication.UnloadPattern();
        }
    }

    public void Unload()
    {
        UnloadSurfaceTreatment();
        if (SurfaceObject != null)
        {
            Material surfaceMaterial = SurfaceObject.GetComponent<MeshRenderer>().material;
            Destroy(surfaceMaterial.mainTexture);
            Destroy(surfaceMaterial);
            Destroy(SurfaceObject);
        }
    }
}
