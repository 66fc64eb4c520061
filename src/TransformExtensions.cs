using UnityEngine;

public static class TransformExtensions
{
  public static void CopyParamsFromTransform(this Transform self, Transform other)
  {
    // Copies world position and rotation but local scale, so sizes match only when both parents
    // have the same scale.
    self.position = other.position;
    self.rotation = other.rotation;
    self.localScale = other.localScale;
  }

  public static Vector3 RemoveDimensionsScale(this Vector3 self)
  {
    // If we don't want to use dimensions scaling - then do nothing
    if (!ProjectEditor.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
    {
      return self;
    }

    // Multiplies by the cm-to-scene factor; ApplyDimensionsScale divides by the same factor, so
    // the two undo each other on scale.
    Vector3 newVector = new Vector3(self.x, self.y, self.z);
    // Get the default view of the project
    float cmToScaled = ProjectEditor.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
    newVector.x *= cmToScaled;
    newVector.y *= cmToScaled;
    newVector.z *= cmToScaled;
    
    return newVector;
  }

  public static void RemoveDimensionsScale(this GameObject objectToScale)
  {
    objectToScale.transform.localScale = RemoveDimensionsScale(objectToScale.transform.localScale);
  }

  public static void ApplyDimensionsScale(this GameObject objectToScale)
  {
    // If we don't want to use dimensions scaling - then do nothing
    if (!ProjectEditor.Instance.DefaultCounterSettings.TakeRoomScaleIntoAccount)
    {
      return;
    }

    // Get the default view of the project
    float cmToScaled = ProjectEditor.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();

    Vector3 newVector = new Vector3(objectToScale.transform.localScale.x / cmToScaled,
      objectToScale.transform.localScale.y / cmToScaled, objectToScale.transform.localScale.z / cmToScaled);
    // Position is divided too, while the GameObject form of RemoveDimensionsScale multiplies only
    // the scale, so it does not restore positions.
    objectToScale.transform.localScale = newVector;

    // Divide the position with the same factor as the scale
    objectToScale.transform.localPosition /= cmToScaled;
  }

}
