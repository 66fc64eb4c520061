/*
 * Maps a pair of room surface types to one of eight seam codes, or to Unknown, and wraps that code
 * in a value whose equality and hash depend only on the code. CodeBetween tries the pair in both
 * orders, so the order of the surfaces given to the constructor does not matter. Pairs with no
 * seam, such as floor with ceiling or a surface with itself, give Unknown.
 */
using System;

/// <summary>
/// Names a seam of the room box: the edge where two of its surfaces meet.
/// Two edge types are equal when their codes are.
/// </summary>
public class EdgeType
{
    public enum EdgeCode
    {
        Unknown,
        BackFloor,
        BackCeiling,
        LeftBack,
        RightBack,
        LeftFloor,
        RightFloor,
        LeftCeiling,
        RightCeiling
    }

    private EdgeCode code;

    public EdgeType() : this(EdgeCode.Unknown)
    {
    }

    public EdgeType(EdgeCode code)
    {
        this.code = code;
    }

    public EdgeCode Code
    {
        get { return code; }
    }

    public static bool operator ==(EdgeType a, EdgeType b)
    {
        // Two nulls are equal and a null never equals an instance; ReferenceEquals keeps this
        // check from calling the operator again.
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return ReferenceEquals(a, b);
        }
        return a.code == b.code;
    }

    public static bool operator !=(EdgeType a, EdgeType b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // The cast yields null for a null argument or any other type, so Equals returns false for
        // those.
        return this == (obj as EdgeType);
    }

    public override int GetHashCode()
    {
        // The hash matches equality because both use only the code.
        return code.GetHashCode();
    }

    public override string ToString()
    {
        return code.ToString();
    }

    public EdgeType(SurfaceManager.SurfaceType a, SurfaceManager.SurfaceType b) : this(CodeBetween(a, b))
    {
    }

    private static EdgeCode CodeBetween(SurfaceManager.SurfaceType a, SurfaceManager.SurfaceType b)
    {
        EdgeCode code = CodeFor(a, b);
        // For example, (FLOOR, BACKWALL) gives Unknown on the first try, then CodeFor(BACKWALL,
        // FLOOR) gives BackFloor.
        return code != EdgeCode.Unknown ? code : CodeFor(b, a);
    }

    /// <summary>
    /// Treats the first surface as the wall. Left and right walls are matched only with ceiling and
    /// floor here, because their seams with the back wall come from the BACKWALL case.
    /// </summary>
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
