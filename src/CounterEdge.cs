/*
 * Sizes, positions and textures one edge strip of a counter so it follows the parent's scale and
 * lines up with the parent's surface texture. The Edge field picks the side and steers every
 * branch: X-side strips are scaled along local X, Z-side strips along Z. SetScaleX computes local
 * scale and position from the parent's scale. The SetTexture and ResizeTexture overloads set
 * material tiling and offset from the parent's texture scale and the texture size in the selected
 * room object's definition. Each call reads Renderer.material, so the strip edits its own material
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;
using IO.Swagger.Model;

public class CounterEdge : MonoBehaviour
{

    public enum EdgeLocation
    {
        PlusX,
        MinusX,
        PlusZ,
        MinusZ
    }

    /// <summary>
    /// Selects the scale axis, the sign of the position shift and the texture offset formula.
    /// </summary>
    public EdgeLocation Edge;

    /// <summary>
    /// oldScaleParent is ignored and the result is always true; the work equals
    /// SetScaleX(newScaleParent).
    /// </summary>
    public bool HandleCounterScaleZRequest(Vector3 oldScaleParent, Vector3 newScaleParent)
    {
       SetScaleX(newScaleParent);
        return true;
    }

    public void SetScaleX(Vector3 oldScaleParent, Vector3 newScaleParent)
    {
        SetScaleX(newScaleParent);
    }

    /// <summary>
    /// Both X-side and Z-side strips take newScaleParent.y / newScaleParent.x as their stretch-axis
    /// scale. Example: a parent of (100, 4, 60) gives 0.04, so a PlusX strip spans 100 × 0.04 = 4
    /// along X, the parent's y. A parent x of zero makes the float division infinite, or NaN if y
    /// is also zero.
    /// </summary>
    public void SetScaleX(Vector3 newScaleParent)
    {
        Vector3 currentLocalScale = transform.localScale;
        Vector3 newLocalScale = Vector3.one;
        float positionFudge = 0f;
        float positionFudgeZ = 0f;
        switch (Edge)
        {
            case (EdgeLocation.PlusX):
                newLocalScale = new Vector3(newScaleParent.y / (newScaleParent.x), currentLocalScale.y, currentLocalScale.z);
                positionFudge = 0.5f;
                break;
            case (EdgeLocation.MinusX):
                newLocalScale = new Vector3(newScaleParent.y / (newScaleParent.x), currentLocalScale.y, currentLocalScale.z);
                positionFudge = -0.5f;
                break;
            case (EdgeLocation.PlusZ):
                newLocalScale = new Vector3(currentLocalScale.x, currentLocalScale.y, newScaleParent.y / (newScaleParent.x));
                positionFudgeZ = -0.5f;
                break;
            case (EdgeLocation.MinusZ):
                newLocalScale = new Vector3(currentLocalScale.x, currentLocalScale.y, newScaleParent.y / (newScaleParent.x));
                positionFudgeZ = 0.5f;
                break;
        }
        transform.localScale = newLocalScale; 
        // We need to adjust the edge's position now
        if (Edge == EdgeLocation.PlusX || Edge == EdgeLocation.MinusX)
        {
            var localPos = transform.localPosition;
            // Moves the strip's center in from ±0.5 by half its own scale. Example: fudge 0.5 and
            // scale 0.04 give 0.5 × 0.96 = 0.48, and the strip's outer side lands at 0.48 + 0.02 =
            // 0.5.
            localPos.x = positionFudge * (1f - newLocalScale.x);
            transform.localPosition = localPos;
        }
        else if (Edge == EdgeLocation.PlusZ || Edge == EdgeLocation.MinusZ)
        {
            var localPos = transform.localPosition;
            // The Z signs are the reverse of the X signs: PlusZ uses -0.5, so a scale of 0.04 puts
            // it at z = -0.48.
            localPos.z = positionFudgeZ * (1f - newLocalScale.z);
            transform.localPosition = localPos;
        }
    }

    /// <summary>
    /// Changes only the texture and glossiness and leaves the current tiling and offset as they
    /// are.
    /// </summary>
    public void SetTexture(Texture2D texture, float glossiness)
    {
        Material mat = GetComponent<Renderer>().material;
        mat.mainTexture = texture;
        mat.SetFloat("_Glossiness", glossiness);
    }

    public void SetTexture(Vector3 localParentScale, Texture2D texture, Vector2 parentTextureScale, RoomObjectSelection roomObjectSelection, float glossiness)
    {
        // The input variables are the scale of the parent container and the percent of the texture 
        // that's visible in that container.
        Material mat = GetComponent<Renderer>().material;
        mat.mainTexture = texture;
        mat.SetFloat("_Glossiness", glossiness);
        SetTextureScale(localParentScale, parentTextureScale, roomObjectSelection);
    }

    /// <summary>
    /// Reruns only the tiling and offset step, for a parent that changed size while keeping the
    /// same texture.
    /// </summary>
    public void ResizeTexture(Vector3 localParentScale, Vector2 parentTextureScale, RoomObjectSelection roomObjectSelection)
    {
        SetTextureScale(localParentScale, parentTextureScale, roomObjectSelection);
    }
    private void SetTextureScale(Vector3 localParentScale, Vector2 parentTextureScale, RoomObjectSelection roomObjectSelection)
    {
        Material mat = GetComponent<Renderer>().material;
        Vector2 texScale = Vector2.one;
        /**
         * This section assumes that two sides have a length of 1, and two sides have a variable length. In this case it's clear that the variable length 
         * is the X scale, but on a table, the depth could be scaled more than the length.
         */
        if (Edge == EdgeLocation.PlusX || Edge == EdgeLocation.MinusX)
        {
            // Along the strip the tiling copies the parent's tiling. Across it, the tiling is
            // parent y times the strip's y scale, divided by the texture length in cm (X sides) or
            // width (Z sides). Example: 4 × 1 / 200 = 0.02. A missing size reads as 0 and gives an
            // infinite or NaN tiling.
            texScale = new Vector2(parentTextureScale.x, (localParentScale.y) * transform.localScale.y / roomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Length.GetValueOrDefault());
            mat.mainTextureScale = texScale;
        }
        else if (Edge == EdgeLocation.PlusZ || Edge == EdgeLocation.MinusZ)
        {
            // The edge's texture scale is derived from its own size and the texture width.
            texScale = new Vector2((localParentScale.y) * transform.localScale.y / roomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Width.GetValueOrDefault(), parentTextureScale.y);
            mat.mainTextureScale = texScale;
        }
        
        // Centres the parent's visible window in the texture and sets each strip's band just past
        // its side. Example: a parent tiling of (0.5, 0.5) gives PlusX y = 0.75, the window's top,
        // and MinusX y = 0.25 minus the strip's own tiling, the band just below. Both get x =
        // 0.25.
        Vector2 texOffset = Vector2.zero;
        switch (Edge)
        {
            case (EdgeLocation.PlusX):
                texOffset.y = (0.5f) * (1f + parentTextureScale.y);
                texOffset.x = (0.5f) * (1f - parentTextureScale.x);
                break;
            case (EdgeLocation.MinusX):
                texOffset.y = (0.5f) * (1f - parentTextureScale.y);
                texOffset.x = (0.5f) * (1f - parentTextureScale.x);
                texOffset.y -= (1f) * texScale.y;
                break;
            case (EdgeLocation.PlusZ):
                texOffset.y = (0.5f) * (1f - parentTextureScale.y);
                texOffset.x = (0.5f) * (1f + parentTextureScale.x);
                break;
            case (EdgeLocation.MinusZ):
                texOffset.y = (0.5f) * (1f - parentTextureScale.y);
                texOffset.x = (0.5f) * (1f - parentTextureScale.x);
                texOffset.x -= (1f) * texScale.x;
                break;
        }
        mat.mainTextureOffset = texOffset;
    }

    /// <summary>
    /// Same tiling rule, but the thickness comes from parentParentScale.y and the window is centred
    /// with parentParentTextureScale. The PlusX and PlusZ offsets are then shifted using
    /// parentTextureScale, and for PlusZ also parentZScale.
    /// </summary>
    public void ResizeTexture(Vector3 parentParentScale, Vector2 parentParentTextureScale, Vector2 parentTextureScale, float parentZScale, RoomObjectSelection roomObjectSelection)
    {
        Material mat = GetComponent<Renderer>().material;
        Vector2 texScale = Vector2.one;
        if (Edge == EdgeLocation.PlusX || Edge == EdgeLocation.MinusX)
        {
            texScale = new Vector2(parentTextureScale.x, parentParentScale.y * transform.localScale.y / roomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Length.GetValueOrDefault());
            mat.mainTextureScale = texScale;
        }
        else if(Edge == EdgeLocation.PlusZ || Edge == EdgeLocation.MinusZ)
        {
            texScale = new Vector2(parentParentScale.y * transform.localScale.y / roomObjectSelection.RoomObjectDefinition().Texture.SizeInCm.Width.GetValueOrDefault(), parentTextureScale.y);
            mat.mainTextureScale = texScale;
        }
        Vector2 texOffset = Vector2.zero;
        switch (Edge)
        {
            case (EdgeLocation.PlusX):
                texOffset.x = (0.5f) * (1f - parentParentTextureScale.x);
                // Puts the band parentTextureScale.y above the centred window's top. Example: both
                // scales at 0.5 give 0.75 + 0.5 = 1.25.
                texOffset.y = (0.5f) * (1f + parentParentTextureScale.y) + parentTextureScale.y;
                break;
            case (EdgeLocation.MinusX):
                texOffset.y = (0.5f) * (1f + parentParentTextureScale.y);
                texOffset.x = (0.5f) * (1f - parentParentTextureScale.x);
                texOffset.y -= (1f) * texScale.y;
                break;
            case (EdgeLocation.PlusZ):
                texOffset.y = (0.5f) * (1f + parentParentTextureScale.y);
                // With parentZScale 1 and parentTextureScale.x 0.5, x = 0.5 × (1 + 0.5 × 2 × 0.5)
                // = 0.75; parentParentTextureScale.x plays no part here.
                texOffset.x = (0.5f) * (1f + 0.5f * (1f + parentZScale) * parentTextureScale.x);
                break;
            case (EdgeLocation.MinusZ):
                texOffset.y = (0.5f) * (1f + parentParentTextureScale.y);
                texOffset.x = (0.5f) * (1f - parentParentTextureScale.x);
                texOffset.x -= (1f) * texScale.x;
                break;
        }
        mat.mainTextureOffset = texOffset;
    }

    /// <summary>
    /// Makes the renderer sample reflections from the given probe's transform instead of its own
    /// bounds.
    /// </summary>
    public void SetReflectionAnchorOverride(ReflectionProbe reflectionProbeAnchor)
    {
        GetComponent<Renderer>().probeAnchor = reflectionProbeAnchor.transform;
    }
}
