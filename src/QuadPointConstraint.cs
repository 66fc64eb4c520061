/*
 * Slides an image-space point vertically, one pixel per step, until the camera ray through it hits
 * a horizontal plane offset above or below the camera. It gives up at the image's vertical
 * margins.
 */
using UnityEngine;
using OpenCVForUnity;

public class QuadPointConstraint
{
    protected Camera camera;
    protected float floorOffsetY;
    protected float ceilingOffsetY;
    protected Vector2 pointSpaceDimensions;
    protected Vector2 margins;

    public QuadPointConstraint(Camera camera, float floorOffsetY, float ceilingOffsetY, Vector2 pointSpaceDimensions, Vector2 margins)
    {
        this.camera = camera;
        this.floorOffsetY = floorOffsetY;
        this.ceilingOffsetY = ceilingOffsetY;
        this.pointSpaceDimensions = pointSpaceDimensions;
        this.margins = margins;
    }

    /// <summary>
    /// The plane faces down at camera height plus the offset; stepping by -1 moves the point up the
    /// image.
    /// </summary>
    public OpenCVForUnity.Point ConstrainPointToCeiling(OpenCVForUnity.Point input)
    {
        Vector3 ceilingPos = camera.transform.position;
        ceilingPos.y += ceilingOffsetY;
        var plane = new Plane(-Vector3.up, ceilingPos);
        return ConstrainPoint(input, plane, -1.0f);
    }

    public OpenCVForUnity.Point ConstrainPointToFloor(OpenCVForUnity.Point input)
    {
        Vector3 floorPos = camera.transform.position;
        floorPos.y -= floorOffsetY;
        var plane = new Plane(Vector3.up, floorPos);
        return ConstrainPoint(input, plane, 1.0f);
    }

    /// <summary>
    /// The first step happens before any test, so a point whose ray already hits the plane still
    /// moves one pixel. Image y is flipped for the viewport because rows grow downward. On a hit
    /// the passed-in point itself is changed and returned; at a margin it comes back unchanged.
    /// </summary>
    protected OpenCVForUnity.Point ConstrainPoint(OpenCVForUnity.Point input, Plane plane, float offsetStep)
    {
        Vector2 pt = new Vector2((float)input.x, (float)input.y);
        float distance = 0.0f;
        bool cont = true;

        while(cont)
        {
            pt.y += offsetStep;

            if (pt.y < margins.y || pt.y > pointSpaceDimensions.y - margins.y)
            {
                return input;
            }

            Vector3 viewport = new Vector3(pt.x / pointSpaceDimensions.x, 1.0f - pt.y / pointSpaceDimensions.y, 0.0f);

            Ray floorSpaceRay = camera.ViewportPointToRay(viewport);

            if (plane.Raycast(floorSpaceRay, out distance))
            {
                input.x = pt.x;
                input.y = pt.y;
                return input;
            }
        }

        return input;
    }
}
