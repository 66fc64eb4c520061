// Stand-in for MinMaxRange: an inspector-set range of floats.
using System;

[Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;
}
