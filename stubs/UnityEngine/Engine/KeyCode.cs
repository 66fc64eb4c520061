// Stand-in for UnityEngine.KeyCode: the keys src reads, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304,
    }
}
