/// <summary>
/// Translates between three names for each counter shape: the surface-type strings, the server
/// strings and the CounterType enum. SurfaceCounterTypeStringToGeometrySourceString turns a surface
/// string into a server string. ServerStringToCounterType parses a server string into the enum, and
/// CounterTypeToServerString maps the enum back. Inputs that match nothing do not throw. They fall
/// back to the rectangle string, to UNKNOWN, or to a literal that matches none of the server
/// constants, so callers must check for these fallbacks.
/// </summary>
public class CounterConstants
{
    /// <summary>
    /// Max number of counter types core supports
    /// </summary>
    public const int MAXNUM_CORECOUNTERTYPES = 4;

    public const string COUNTERTYPE_ROUNDEGDE = "roundEdge";
    public const string COUNTERTYPE_ROUNDLEFT = "counterRoundLeft";
    public const string COUNTERTYPE_ROUNDRIGHT = "counterRoundRight";
    public const string COUNTERTYPE_WATERFALL = "waterfall";
    public const string COUNTERTYPE_LSHAPE = "lShape";

    /// <summary>
    /// One counter, but extendable
    /// </summary>
    public const string COUNTERTYPE_EXTENDABLE = "counterExtendable";

    /// <summary>
    /// ServerStringToCounterType accepts these four strings, and CounterTypeToServerString maps the
    /// four concrete enum values back to exactly these four.
    /// </summary>
    public const string SERVER_STRING_ROUNDEDGE = "rounded";
    public const string SERVER_STRING_RECT = "rectangle";
    public const string SERVER_STRING_LSHAPE = "l-shape";
    public const string SERVER_STRING_WATERFALL = "waterfall";

    public enum CounterType
    {
        RECTANGULAR,
        ROUNDEDGE,
        WATERFALL,
        LSHAPE,
        SUBCOUNTER,
        UNKNOWN
    }

    /// <summary>
    /// Holds the four shapes that have a server string; SUBCOUNTER and UNKNOWN are left out.
    /// AllTypes returns this same list instance, so a caller that changes it changes what every
    /// later caller sees.
    /// </summary>
    private static System.Collections.Generic.List<CounterType> allTypes = new System.Collections.Generic.List<CounterType>
    {
        CounterType.RECTANGULAR,
        CounterType.ROUNDEDGE,
        CounterType.WATERFALL,
        CounterType.LSHAPE,
    };



    /// <summary>
    /// Only lShape, roundEdge and waterfall have their own mapping; counterRoundLeft,
    /// counterRoundRight, counterExtendable and any other text become "rectangle". Equals is called
    /// on the argument, so a null input throws.
    /// </summary>
    public static string SurfaceCounterTypeStringToGeometrySourceString(string counterTypeString)
    {
        if (counterTypeString.Equals(COUNTERTYPE_LSHAPE))
            return SERVER_STRING_LSHAPE;
        if (counterTypeString.Equals(COUNTERTYPE_ROUNDEGDE))
            return SERVER_STRING_ROUNDEDGE;
        if(counterTypeString.Equals(COUNTERTYPE_WATERFALL))
            return SERVER_STRING_WATERFALL;

        return SERVER_STRING_RECT;
    }

    /// <summary>
    /// The == comparison is ordinal and case-sensitive, so "Rounded" returns UNKNOWN; a null input
    /// also returns UNKNOWN.
    /// </summary>
    public static CounterType ServerStringToCounterType(string serverString)
    {
        if (serverString == SERVER_STRING_ROUNDEDGE)
        {
            return CounterType.ROUNDEDGE;
        }

        if (serverString == SERVER_STRING_RECT)
        {
            return CounterType.RECTANGULAR;
        }

        if (serverString == SERVER_STRING_LSHAPE)
        {
            return CounterType.LSHAPE;
        }

        if (serverString == SERVER_STRING_WATERFALL)
        {
            return CounterType.WATERFALL;
        }

        return CounterType.UNKNOWN;
    }
    /// <summary>
    /// SUBCOUNTER and UNKNOWN fall through to the final literal, and ServerStringToCounterType
    /// would parse that literal as UNKNOWN.
    /// </summary>
    public static string CounterTypeToServerString(CounterType counterType)
    {
        if(counterType == CounterType.ROUNDEDGE)
        {
            return SERVER_STRING_ROUNDEDGE;
        }
        if(counterType == CounterType.RECTANGULAR)
        {
            return SERVER_STRING_RECT;
        }
        if(counterType == CounterType.LSHAPE)
        {
            return SERVER_STRING_LSHAPE;
        }
        if(counterType == CounterType.WATERFALL)
        {
            return SERVER_STRING_WATERFALL;
        }
        return "unkown";
    }

    public static System.Collections.Generic.List<CounterType> AllTypes()
    {
        return allTypes;
    }
}
