// Stand-in for shaderGlow: the selection glow of a room object. Nothing is drawn; the glow is a bool.
using UnityEngine;

public class shaderGlow : MonoBehaviour
{
    // HOST: whether the glow is on.
    public bool IsLit { get; private set; }

    public void lightOn()
    {
        IsLit = true;
    }

    public void lightOff()
    {
        IsLit = false;
    }
}
