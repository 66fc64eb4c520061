using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Handles the special needs of a room object's geometry source (see RoomObject.AttachGeometryControllerForGeometryType).
/// </summary>
public class BaseGeometryController : MonoBehaviour
{
    protected RoomObjectSelection selection;
    protected float rotation;

    public virtual void Init(RoomObjectSelection roomObjectSelection, AssetBundle source, float initialRotation)
    {
        selection = roomObjectSelection;
        rotation = initialRotation;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns true when the controller made its geometry transparent itself.
    /// </summary>
    public virtual bool HandleTransparencyRequest(float alpha)
    {
        return false;
    }

    public virtual void OnRotationChanged(float degrees)
    {
        rotation = degrees;
    }
}
