using System;

/// <summary>
/// Names a seam of the room box: the edge where two of its surfaces meet.
/// Two edge types are equal when their codes are.
/// </summary>
public partial class EdgeType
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
        return this == (obj as EdgeType);
    }

    public override int GetHashCode()
    {
        return code.GetHashCode();
    }

    public override string ToString()
    {
        return code.ToString();
    }
}
