/// <summary>
/// The edge type between two surfaces of the room box, in either order
/// (kept apart because SurfaceManager joins the build with the rest of the room code)
/// </summary>
public partial class EdgeType
{
    public EdgeType(SurfaceManager.SurfaceType a, SurfaceManager.SurfaceType b) : this(CodeBetween(a, b))
    {
    }

    private static EdgeCode CodeBetween(SurfaceManager.SurfaceType a, SurfaceManager.SurfaceType b)
    {
        EdgeCode code = CodeFor(a, b);
        return code != EdgeCode.Unknown ? code : CodeFor(b, a);
    }

    private static EdgeCode CodeFor(SurfaceManager.SurfaceType wall, SurfaceManager.SurfaceType other)
    {
        switch (wall)
        {
        case SurfaceManager.SurfaceType.BACKWALL:
            switch (other)
            {
            case SurfaceManager.SurfaceType.CEILING: return EdgeCode.BackCeiling;
            case SurfaceManager.SurfaceType.FLOOR: return EdgeCode.BackFloor;
            case SurfaceManager.SurfaceType.LEFTWALL: return EdgeCode.LeftBack;
            case SurfaceManager.SurfaceType.RIGHTWALL: return EdgeCode.RightBack;
            }
            break;
        case SurfaceManager.SurfaceType.LEFTWALL:
            switch (other)
            {
            case SurfaceManager.SurfaceType.CEILING: return EdgeCode.LeftCeiling;
            case SurfaceManager.SurfaceType.FLOOR: return EdgeCode.LeftFloor;
            }
            break;
        case SurfaceManager.SurfaceType.RIGHTWALL:
            switch (other)
            {
            case SurfaceManager.SurfaceType.CEILING: return EdgeCode.RightCeiling;
            case SurfaceManager.SurfaceType.FLOOR: return EdgeCode.RightFloor;
            }
            break;
        }
        return EdgeCode.Unknown;
    }
}
