/*
 * Lets the user pick an image from the device album and turns it into a RoomPhoto passed to the
 * static OnCameraRollEvent. PromptForPhoto subscribes both chooser handlers before opening the
 * album. Whichever handler fires first unsubscribes both, so each prompt produces at most one
 * callback. The loaded texture goes through PhotoCaptureUtils.TextureToRoomPhoto with an identity
 * rotation. TestRoomPhotoCreation loads one bundled test image per call.
 */
using Prime31;
using UnityEngine;
using IO.Swagger.Model;

public class CameraRoll : MonoBehaviour
{
    public delegate void OnNewCameraRollEvent(RoomPhoto Photo);
    public static OnNewCameraRollEvent OnCameraRollEvent = null;

    private const float MAX_IMAGE_WIDTH = 1024.0f;
    private const int ROOM_THUMB_WIDTH = 256;
    private const int ROOM_THUMB_HEIGHT = 256;

    /// <summary>
    /// Index of the next test file; it wraps back to 0 after the fourth file.
    /// </summary>
    private static int lastTest = 0;



	#region Sample code

	public static void PromptForPhoto ()
	{
        Prime31.EtceteraAndroidManager.albumChooserCancelledEvent += imagePickerCancelledEvent;
        Prime31.EtceteraAndroidManager.albumChooserSucceededEvent += ImagePickerChoseImage;
        
        EtceteraAndroid.promptForPictureFromAlbum("albumImage.jpg");
    }

    private static void imagePickerCancelledEvent()
    {
        Prime31.EtceteraAndroidManager.albumChooserCancelledEvent -= imagePickerCancelledEvent;
        Prime31.EtceteraAndroidManager.albumChooserSucceededEvent -= ImagePickerChoseImage;
    }

    private static void ImagePickerChoseImage(string filename)
    {
        Prime31.EtceteraAndroidManager.albumChooserCancelledEvent -= imagePickerCancelledEvent;
        Prime31.EtceteraAndroidManager.albumChooserSucceededEvent -= ImagePickerChoseImage;

        filename.LoadTexture((Texture2D roomTexture) =>
        {
            RoomPhoto photo = CameraRollTextureToRoomPhoto(roomTexture);

            // If no listener is attached, the photo is dropped.
            if (OnCameraRollEvent != null)
            {
                OnCameraRollEvent(photo);
            }
        });
    }

    private static RoomPhoto CameraRollTextureToRoomPhoto(Texture2D roomTexture)
    {
        return PhotoCaptureUtils.TextureToRoomPhoto(roomTexture, Quaternion.identity, 0, false, false);
    }

    /// <summary>
    /// Blocks a new test load until the previous load's callback has run.
    /// </summary>
    private static bool testingLoading = false;
    public static void TestRoomPhotoCreation()
    {
        if (testingLoading)
        {
            Debug.Log("Be Patient!");
            return;
        }

        string [] files = new string[] { "tests/panorama.jpg", "tests/portrait.jpg", "tests/landscape.jpg", "tests/square.jpg" };
		testingLoading = true;
        Debug.Log("Will Test loading " + files[lastTest]);
        files[lastTest].LoadTexture((Texture2D roomTexture) =>
        {
            RoomPhoto photo = CameraRollTextureToRoomPhoto(roomTexture);

            if(photo == null)
            {
                Debug.Log("Failed to load " + files[lastTest]);
            }else{
                Debug.Log("Loaded and cropped " + files[lastTest]);
                Debug.Log("RoomPhoto = " + photo.ToJson());
            }

            testingLoading = false;
            // The modulus 4 matches the four entries in files, so the tests cycle in order.
            lastTest = (lastTest + 1) % 4;
        });
    }

    #endregion
}
