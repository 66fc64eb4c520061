/*
 * Builds textures for six proxy room surfaces from the current room photo so that a reflection
 * probe can capture them. UpdateReflectionProbe takes the edited output image, or else the room
 * photo, and either slices it per surface through RoomPhotoReflectionCutter or puts one resized
 * copy on every surface. It then aligns this object with the room camera and the six proxies with
 * the room surfaces, and finally invokes OnProbeSurfacesUpdated, to which ReflectionProbeUpdater
 * adds a handler that re-renders its probe. Renderers are looked up lazily and cached; the slicing
 * path destroys old textures before replacing them, and all are destroyed with this component.
 */
using System.Collections.Generic;
using UnityEngine;
using static EdgeType;

public class ReflectionProbeHelper : MonoBehaviour
{
    public delegate void RoomProbeSurfacesUpdated();

    /// <summary>
    /// A public static delegate field rather than an event, so handlers from every instance share
    /// it and any code may invoke or overwrite it.
    /// </summary>
    public static RoomProbeSurfacesUpdated OnProbeSurfacesUpdated;

    public GameObject BackWall;
    public GameObject LeftWall;
    public GameObject RightWall;
    public GameObject FrontWall;
    public GameObject Ceiling;
    public GameObject Floor;

    protected Renderer backWallRenderer;
    protected Renderer ceilingRenderer;
    protected Renderer frontWallRenderer;
    protected Renderer leftWallRenderer;
    protected Renderer rightWallRenderer;
    protected Renderer floorRenderer;

    // Debug toggle to make it simple to simply apply a scaled version of the source texture to all surfaces
    private bool CutSourceToSurfaces = true;

    #region Public Methods

    public void SetSize(Vector3 size)
    {

    }

    /// <summary>
    /// When no source image exists nothing is changed and no notification is sent.
    /// </summary>
    public void UpdateReflectionProbe(Dictionary<EdgeCode, RoomSeamProxy> proxies,
        Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, Camera roomCamera, Transform frontWallTransform, Transform floorTransform)
    {
        // Grab the source image we will be slicing up
        Texture2D sourceTexture = GetImageForReflections();

        if (sourceTexture == null)
        {
            // Something worked wrong
            return;
        }

        if (CutSourceToSurfaces)
        {
            CutupReflectionProbe(proxies, sourceTexture);
        }
        else
        {
            SimpleReflectionProbe(sourceTexture);
        }

        // Move and rotate our Reflection Probe and resize it to the Room Camera and the bounds of the Room
        SetSurfaceAndProbeTransforms(surfaces, roomCamera, frontWallTransform, floorTransform);

        // Send out an event that we just updated
        if (OnProbeSurfacesUpdated != null)
        {
            OnProbeSurfacesUpdated();
        }
    }
    #endregion

    #region MonoBehavior methods

    private void OnDestroy()
    {
        DestroyCurrentTextures();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Each wall's texture scale is the reciprocal of the fraction the cutter reports as visible: a
    /// fraction of 0.5 gives scale 2, so texture coordinates across that surface run from 0 to 2
    /// instead of 0 to 1.
    /// </summary>
    protected void CutupReflectionProbe(
        Dictionary<EdgeCode, RoomSeamProxy> proxies, Texture2D sourceTexture)
    {
        // Clean up the old texture
        DestroyCurrentTextures();

        // Every slice is 256 by 256 pixels.
        int textureSize = 256;

        // Create our reflection cutter object
        RoomPhotoReflectionCutter roomCutter = new RoomPhotoReflectionCutter(proxies, sourceTexture, textureSize, textureSize);

        BackWallRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.BACKWALL);

        Vector2 backVisiblePercentage = roomCutter.VisiblePercentage(SurfaceManager.SurfaceType.BACKWALL);
        BackWallRenderer.material.mainTextureScale = new Vector2(1.0f / backVisiblePercentage.x, 1.0f / backVisiblePercentage.y);

        LeftWallRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.LEFTWALL);

        Vector2 leftVisiblePercentage = roomCutter.VisiblePercentage(SurfaceManager.SurfaceType.LEFTWALL);
        LeftWallRenderer.material.mainTextureScale = new Vector2(1.0f / leftVisiblePercentage.x, 1.0f / leftVisiblePercentage.y);

        RightWallRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.RIGHTWALL);

        Vector2 rightVisiblePercentage = roomCutter.VisiblePercentage(SurfaceManager.SurfaceType.RIGHTWALL);
        RightWallRenderer.material.mainTextureScale = new Vector2(1.0f / rightVisiblePercentage.x, 1.0f / rightVisiblePercentage.y);

        // The offset makes the right wall's coordinates end on a whole number. With a visible
        // fraction of 0.4 the scale is 2.5 and the offset is 2 minus 2.5, or -0.5, so coordinates
        // run from -0.5 to 2.0 and the texture's edge meets the far edge of the surface.
        RightWallRenderer.material.mainTextureOffset = new Vector2(
            Mathf.FloorToInt(1.0f / rightVisiblePercentage.x) - 1 / rightVisiblePercentage.x,
            Mathf.FloorToInt(1.0f / rightVisiblePercentage.y) - 1 / rightVisiblePercentage.y);

        // The front wall is given the back wall's slice; the front wall, ceiling and floor keep
        // whatever tiling and offset they already had.
        FrontWallRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.BACKWALL);

        CeilingRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.CEILING);

        FloorRenderer.material.mainTexture = roomCutter.SurfaceReflection(SurfaceManager.SurfaceType.FLOOR);
    }

    /// <summary>
    /// Reading Renderer.material gives each renderer its own material instance, so these texture
    /// changes never reach a shared material asset.
    /// </summary>
    protected void DestroyCurrentTextures()
    {
        if (BackWallRenderer.material.mainTexture != null)
        {
            Destroy(BackWallRenderer.material.mainTexture);
        }

        if (LeftWallRenderer.material.mainTexture != null)
        {
            Destroy(LeftWallRenderer.material.mainTexture);
        }

        if (RightWallRenderer.material.mainTexture != null)
        {
            Destroy(RightWallRenderer.material.mainTexture);
        }

        if (FloorRenderer.material.mainTexture != null)
        {
            Destroy(FloorRenderer.material.mainTexture);
        }

        if (CeilingRenderer.material.mainTexture != null)
        {
            Destroy(CeilingRenderer.material.mainTexture);
        }

        if (FrontWallRenderer.material.mainTexture != null)
        {
            Destroy(FrontWallRenderer.material.mainTexture);
        }
    }

    protected void SimpleReflectionProbe(Texture2D sourceTexture)
    {
        int textureSize = 256;

        //	Convert Texture2D to matrix.
        OpenCVForUnity.Mat mat = new OpenCVForUnity.Mat(sourceTexture.height, sourceTexture.width, OpenCVForUnity.CvType.CV_8UC3);
        OpenCVForUnity.Utils.texture2DToMat(sourceTexture, mat);

        // Resize it to our povide size. also now inefficient
        OpenCVForUnity.Imgproc.resize(mat, mat, new OpenCVForUnity.Size(256, 256), textureSize, textureSize, /* INTER_CUBIC */3);

        Texture2D destinationTexture = new Texture2D(textureSize, textureSize, TextureFormat.RGB24, false);

        //	Convert Mat to texture2D
        OpenCVForUnity.Utils.matToTexture2D(mat, destinationTexture);

        // The matrix holds native memory, so it is freed here rather than left to finalization.
        mat.Dispose();

        // Apply a copy to the various walls since  we don't want to cut it up
        BackWallRenderer.material.mainTexture = destinationTexture;
        LeftWallRenderer.material.mainTexture = destinationTexture;
        RightWallRenderer.material.mainTexture = destinationTexture;
        FrontWallRenderer.material.mainTexture = destinationTexture;
        CeilingRenderer.material.mainTexture = destinationTexture;
        FloorRenderer.material.mainTexture = destinationTexture;
    }

    protected Texture2D GetImageForReflections()
    {
        // The edited output image wins over the raw room photo; a texture that is not a Texture2D
        // becomes null through the as cast, and UpdateReflectionProbe then stops.
        if (!Singleton<ProjectEditor>.Instance.OutputImageIsEmpty)
        {
            return Singleton<ProjectEditor>.Instance.OutputImage.texture as Texture2D;
        }
        else if (Singleton<ProjectEditor>.Instance.RoomImage != null && Singleton<ProjectEditor>.Instance.RoomImage.texture != null) 
        {
            return Singleton<ProjectEditor>.Instance.RoomImage.texture as Texture2D;
        }

        return null;
    }
    #endregion

    #region Helper Functions

    private void SetSurfaceAndProbeTransforms(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, Camera roomCamera, Transform frontWall, Transform floorTransform)
    {
        // Move and rotate our Reflection Probe and resize it to the Room Camera and the bounds of the Room
        transform.CopyParamsFromTransform(roomCamera.transform);

        Vector3 finalPosition = transform.localPosition;
        // The probe keeps the camera's pose but takes its local height from the floor.
        finalPosition.y = floorTransform.localPosition.y;

        transform.localPosition = finalPosition;

        // Match the walls showing the probes locations
        BackWall.transform.CopyParamsFromTransform(surfaces[SurfaceManager.SurfaceType.BACKWALL].transform);        
        LeftWall.transform.CopyParamsFromTransform(surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform);
        RightWall.transform.CopyParamsFromTransform(surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform);
        FrontWall.transform.CopyParamsFromTransform(frontWall);
        Ceiling.transform.CopyParamsFromTransform(surfaces[SurfaceManager.SurfaceType.CEILING].transform);
        Floor.transform.CopyParamsFromTransform(surfaces[SurfaceManager.SurfaceType.FLOOR].transform);
    }

    /// <summary>
    /// Each renderer property looks up its component once and caches it; if the cached renderer is
    /// destroyed, Unity's null equality makes the next read look it up again.
    /// </summary>
    protected Renderer BackWallRenderer
    {
        get
        {
            if (backWallRenderer == null)
            {
                backWallRenderer = BackWall.GetComponent<Renderer>();
            }

            return backWallRenderer;
        }
    }

    protected Renderer CeilingRenderer
    {
        get
        {
            if (ceilingRenderer == null)
            {
                ceilingRenderer = Ceiling.GetComponent<Renderer>();
            }

            return ceilingRenderer;
        }
    }

    protected Renderer FrontWallRenderer
    {
        get
        {
            if (frontWallRenderer == null)
            {
                frontWallRenderer = FrontWall.GetComponent<Renderer>();
            }

            return frontWallRenderer;
        }
    }

    protected Renderer LeftWallRenderer
    {
        get
        {
            if (leftWallRenderer == null)
            {
                leftWallRenderer = LeftWall.GetComponent<Renderer>();
            }

            return leftWallRenderer;
        }
    }

    protected Renderer RightWallRenderer
    {
        get
        {
            if (rightWallRenderer == null)
            {
                rightWallRenderer = RightWall.GetComponent<Renderer>();
            }

            return rightWallRenderer;
        }
    }

    protected Renderer FloorRenderer
    {
        get
        {
            if (floorRenderer == null)
            {
                floorRenderer = Floor.GetComponent<Renderer>();
            }

            return floorRenderer;
        }
    }

    #endregion
}
