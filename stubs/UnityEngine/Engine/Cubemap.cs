// Stand-in for UnityEngine.Cubemap: a texture type only (no faces are kept).
namespace UnityEngine
{
    public sealed class Cubemap : Texture
    {
    }
}
