using UnityEngine;

using IO.Swagger.Model;

using OpenCVForUnity;

/// <summary>
/// Helper class to handle any processing for camera captures. The captured image
/// gets converted into a RoomPhoto that already has a matching thumbnail and a proper camera transform.
/// </summary>
public class PhotoCaptureUtils {

  // For cropping and resizing camera captures before sending it off to Core for processing.
  private const float MAX_IMAGE_SIZE = 1024f;

  // For cropping and resizing camera captures for the thumbnail.
  private const int ROOM_THUMB_WIDTH = 256;
  private const int ROOM_THUMB_HEIGHT = 256;

  /// <summary>
  /// Converts a Unity-style capture into a RoomPhoto and resulting thumbnail image.
  /// </summary>
  /// <returns>The room photo.</returns>
  /// <param name="roomTexture">Room texture.</param>
  /// <param name="orientation">Orientation.</param>
  /// <param name="capturedFov">Captured fov.</param>
  /// <param name="flipX">If set to <c>true</c> flip x.</param>
  /// <param name="flipY">If set to <c>true</c> flip y.</param>
  public static RoomPhoto TextureToRoomPhoto(Texture2D roomTexture, Quaternion orientation, float capturedFov, bool flipX = false, bool flipY = false) {
    // Returns before the profiler start, so start and end calls stay paired.
    if (roomTexture == null) { return null; }
    Singleton<Profiler>.Instance.LogMethodStart();

    // A tablet may have a different screen aspect ratio than the camera's
    //   capture, so for those cases we need to crop to match the same aspect ratio
    //   as the screen.
    float screenAspect = (float)Screen.width / (float)Screen.height;
    float originalAspect = (float)roomTexture.width / (float)roomTexture.height;
    Debug.Log("Screen Res v Original Photo: (" + Screen.width + "," + Screen.height + ") vs (" + roomTexture.width + "," + roomTexture.height + ")");

    // Resize
    Vector2 size = new Vector2(MAX_IMAGE_SIZE, 1 / screenAspect * MAX_IMAGE_SIZE);
    // The output is always 1024 wide and 1024 / screenAspect tall, e.g. 1024x768 on a 4:3 screen.
    // Smaller captures are scaled up.
    Mat convertedMat = new Mat(roomTexture.height, roomTexture.width, CvType.CV_8UC3);
    Utils.texture2DToMat(roomTexture, convertedMat);
    // The input texture is destroyed once copied, so callers must not use it after this call.
    GameObject.Destroy(roomTexture);
    roomTexture = null;

    // Crop
    if (screenAspect != originalAspect) {
      int colStart = 0, rowStart = 0, width = convertedMat.cols(), height = convertedMat.rows();
      // Screen wider than the capture means trimming rows. For example, 1440x1080 on a 16:9 screen
      // gives heightDelta 270, so it starts at row 135 and keeps 810 rows.
      if (screenAspect > originalAspect) {          // Width too small (widths the same)
        float heightDelta = height - width / screenAspect;
        rowStart = Mathf.FloorToInt(heightDelta / 2f);
        height = Mathf.FloorToInt(height - heightDelta);

      } else {                                      // Height too small (heights the same)
        // For example, 1920x1080 on a 4:3 screen gives widthDelta 480, so it starts at column 240
        // and keeps 1440 columns.
        float widthDelta = width - height * screenAspect; // Original mat is to wide, start 1/2 that amount from the left.
        colStart = Mathf.FloorToInt(widthDelta / 2f);
        width = Mathf.FloorToInt(width - widthDelta);
      }

      // Careful, ROI's return a reference to the original image, not a new one.
      Mat subMat = new Mat(convertedMat, new OpenCVForUnity.Rect(colStart, rowStart, width, height));
      Mat newCrop = new Mat(height, width, convertedMat.type());
      subMat.copyTo(newCrop);
      // The region is copied out before convertedMat is disposed, because the submat shares its
      // data.
      convertedMat.Dispose();
      convertedMat = newCrop;
    } else {
      Debug.Log("Just need to resize");
    }
    Imgproc.resize(convertedMat, convertedMat, new Size((int)size.x, (int)size.y), 0, 0, Imgproc.INTER_AREA);

    // Flip
    if (flipX && flipY) {
      Debug.Log("=====>Flipping X & Y");
      Core.flip(convertedMat, convertedMat, -1);
    } else if (flipX) {
      Debug.Log("=====>Flipping X");
      Core.flip(convertedMat, convertedMat, 0);
    } else if (flipY) {
      Debug.Log("=====>Flipping Y");
      Core.flip(convertedMat, convertedMat, 1);
    }

    // Save the image.
    roomTexture = new Texture2D(convertedMat.cols(), convertedMat.rows(), TextureFormat.RGB24, false);
    Utils.matToTexture2D(convertedMat, roomTexture);

    // Set up the image item itself.
    ImageItem capturedImage = new ImageItem {
      Id = ModelExtensions.NewGuid(),
      Image = new FileItem {
        Id = ModelExtensions.NewGuid(),
        Url = "http://foo.com/image.png",
        Type = "image/png"
      },
      Thumbnail = new FileItem {
        Id = ModelExtensions.NewGuid(),
        Url = "http://foo.com/thumb.png",
        Type = "image/png"
      }
    };

    // The full image must be saved before the thumbnail step, which replaces convertedMat.
    capturedImage.SaveImageTexture(roomTexture);

    // Save the thumbnail.
    ResizeAndCropMat(ref convertedMat, ROOM_THUMB_WIDTH, ROOM_THUMB_HEIGHT);
    Texture2D roomThumbnail = new Texture2D(ROOM_THUMB_WIDTH, ROOM_THUMB_HEIGHT, TextureFormat.RGB24, false);
    Utils.matToTexture2D(convertedMat, roomThumbnail);
    capturedImage.SaveThumbnailTexture(roomThumbnail);
    convertedMat.Dispose();

    // Set the camera tranform to the right place and rotation.
    Rotation rotationResult = (new Rotation()).Apply(orientation);

    TransformItem cameraLocation = new TransformItem {
      Position = new Position3D() {
	X = 0f,
	Y = 50f,
	Z = 0f
      },
      Rotation = rotationResult,
      Scale = new Scale()
    };

    // Create the photo & return it.
    RoomPhoto newPhoto = new RoomPhoto() {
      Id = ModelExtensions.NewGuid(),
      Image = capturedImage,
      CameraTransform = cameraLocation,
      Timestamp = System.DateTime.UtcNow,
      CapturedFov = capturedFov
    };

    System.GC.Collect();
    Singleton<Profiler>.Instance.LogMethodEnd();

    return newPhoto;
  }

  /// <summary>
  /// Method for making a resized copy of a provided texture. Useful for making a regular thumbnail
  /// for incoming pictures.
  /// </summary>
  /// <returns>The and crop as needed.</returns>
  /// <param name="source">Source.</param>
  /// <param name="targetWidth">Target width.</param>
  /// <param name="targetHeight">Target height.</param>
  public static Texture2D ResizeAndCropAsNeeded(Texture2D source, int targetWidth, int targetHeight) {

    // Create an OpenCV mat out of the image..
    Mat sourceMat = new Mat(source.height, source.width, CvType.CV_8UC3);
    Utils.texture2DToMat(source, sourceMat);

    ResizeAndCropMat(ref sourceMat, targetWidth, targetHeight);

    // Create the new resized and optionally cropped copy of the texture.
    Texture2D result = new Texture2D(sourceMat.cols(), sourceMat.rows(), TextureFormat.RGB24, false);
    Utils.matToTexture2D(sourceMat, result);
    sourceMat.Dispose();

    return result;
  }

  public static Texture2D MakeThumbnailForTexture(Texture2D source) {

    return ResizeAndCropAsNeeded(source, ROOM_THUMB_WIDTH, ROOM_THUMB_HEIGHT);
  }

  /// <summary>
  /// The target is capped at 1024 on its longer side, keeping proportions. For example, 2048x1024
  /// becomes 1024x512. The Mat passed in is disposed and replaced whenever a crop happens.
  /// </summary>
  protected static void ResizeAndCropMat(ref Mat sourceMat, int targetWidth, int targetHeight) {
    // Constrain the ultimate target resolution to the max image size, keeping the same proportions.
    if (targetWidth > targetHeight) {
      if (targetWidth > MAX_IMAGE_SIZE) {
        float ratio = (float)targetHeight / (float)targetWidth;
        targetWidth = (int)MAX_IMAGE_SIZE;
        targetHeight = Mathf.FloorToInt(targetHeight * ratio);
      }
    } else {
      if (targetHeight > MAX_IMAGE_SIZE) {
        float ratio = (float)targetWidth / (float)targetHeight;
        targetHeight = (int)MAX_IMAGE_SIZE;
        targetWidth = Mathf.FloorToInt(targetWidth * ratio);
      }
    }

    // A tablet may have a different screen aspect ratio than the camera's
    //   capture, so for those cases we need to crop to match the same aspect ratio
    //   as the screen.
    float resultAspect = (float)targetWidth / (float)targetHeight;
    float sourceAspect = (float)sourceMat.cols() / (float)sourceMat.rows();

    // Crop
    if (resultAspect != sourceAspect) {
      int colStart = 0, rowStart = 0, width = sourceMat.cols(), height = sourceMat.rows();
      if (resultAspect > sourceAspect) {          // Width too small (widths the same)
        float heightDelta = height - width / resultAspect;
        rowStart = Mathf.FloorToInt(heightDelta / 2f);
        height = Mathf.FloorToInt(height - heightDelta);

      } else {                                      // Height too small (heights the same)
        float widthDelta = width - height * resultAspect; // Original mat is to wide, start 1/2 that amount from the left.
        colStart = Mathf.FloorToInt(widthDelta / 2f);
        width = Mathf.FloorToInt(width - widthDelta);
      }
      // Careful, ROI's return a reference to the original image, not a new one.
      Mat subMat = new Mat(sourceMat, new OpenCVForUnity.Rect(colStart, rowStart, width, height));
      Mat newCrop = new Mat(height, width, sourceMat.type());
      subMat.copyTo(newCrop);
      sourceMat.Dispose();
      sourceMat = newCrop;
    } else {
      Debug.Log("Just need to resize");
    }
    // Resizes in place to the final target size.
    Imgproc.resize(sourceMat, sourceMat, new Size(targetWidth, targetHeight), 0, 0, Imgproc.INTER_AREA);

    // Final output in sourceMat Mat var.
  }
}
