/*
 * Cuts one source photo into reflection textures for the six room surfaces, using the room's seam
 * proxies. Each result is shown in its matching panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReflectionCutterTester : MonoBehaviour
{
    public ReflectionCutterPiece Left;
    public ReflectionCutterPiece Back;
    public ReflectionCutterPiece Right;
    public ReflectionCutterPiece Front;
    public ReflectionCutterPiece Floor;
    public ReflectionCutterPiece Ceiling;

    public void CutTest(Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies, Texture2D source)
    {
        // Both 256 values go straight to the cutter's constructor, and one cutter serves all six
        // surfaces.
        RoomPhotoReflectionCutter cutter = new RoomPhotoReflectionCutter(proxies, source, 256, 256);

        // Each panel's Texture setter destroys the previous texture, so repeated tests replace
        // textures instead of piling them up.
        this.Left.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.LEFTWALL);
        this.Right.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.RIGHTWALL);
        this.Back.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.BACKWALL);
        this.Ceiling.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.CEILING);
        this.Floor.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.FLOOR);
        this.Front.Texture = cutter.SurfaceReflection(SurfaceManager.SurfaceType.FRONTWALL);
    }
}
