// Stand-in for MinMaxRangeAttribute: marks a MinMaxRange field with its inspector limits. There is
// no inspector, so the limits are not kept.
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
    }
}
