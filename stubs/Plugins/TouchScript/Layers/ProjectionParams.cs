// Stand-in for TouchScript.Layers.ProjectionParams: how a layer projects screen points into the
// scene. Nothing is projected here; gestures only hand it to doOnePointTranslation.
namespace TouchScript.Layers
{
    public class ProjectionParams
    {
    }
}
