// Stand-in for UnityEngine.MeshRenderer: a Renderer (no mesh drawing).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
