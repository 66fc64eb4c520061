/*
 * Shows a live camera feed cropped to the screen's aspect ratio and turns a button press into a
 * RoomPhoto delivered through the static OnPhotoCaptured delegate. Show starts the init coroutine,
 * which picks a device, waits for its first frame and allocates the Mats, color buffers and
 * display texture. Update then copies each new frame into rgbaMat, turns it into correctionMat,
 * crops it and uploads it to texture_. TakePhoto either captures at once or, if the accelerometer
 * noise is too high, sets waitingForQuiet so that Update captures once the noise drops below the
 * meter's limit. CapturePhoto builds a full image and a thumbnail from correctionMat, then hides
 * the panel; the deactivation runs OnDisable, which releases the camera, textures and Mats.
 */
using System.Collections.Generic;

using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using IO.Swagger.Model;

using OpenCVForUnity;



public class CameraPanel : BaseTextureSource
{
    /// <summary>
    /// CapturePhoto resizes the Mat to a literal 256 x 256 before copying it into a texture of this
    /// size, so these values and that literal need to agree.
    /// </summary>
    public const int ROOM_THUMB_WIDTH = 256;
    public const int ROOM_THUMB_HEIGHT = 256;

    /// <summary>
    /// Upper bound on the width of the full photo; a wider crop is scaled down, e.g. a 1280-wide
    /// crop becomes 1024 wide.
    /// </summary>
    public const int MAX_PHOTO_WIDTH = 1024;

	/// <summary>
	/// Static, so listeners receive photos from any panel; CapturePhoto builds a photo only when at
	/// least one listener is attached.
	/// </summary>
	public delegate void OnNewPhotoCapturedEvent(RoomPhoto Photo);
	public static OnNewPhotoCapturedEvent OnPhotoCaptured;

    /// <summary>
    /// Raised from CancelPhoto just before the panel hides.
    /// </summary>
    public delegate void OnPhotoCancelledEvent();
    public static OnPhotoCancelledEvent OnPhotoCancelled;

    public Vector3 DummyAttitude;

 	/// <summary>
 	/// Chooses which device init looks for; if no device matches, init falls back to the first
 	/// device in the list.
 	/// </summary>
 	public bool isFrontFacing;

	public RawImage OutputImage;
    public Button TakePhotoButton;
    public Button CancelButton;

	/// <summary>
	/// Requested width and height for the WebCamTexture; the device may deliver another size, which
	/// init reads after the first frame.
	/// </summary>
	public int MaxDimension;

    public bool DontUseFaceTimeCamera;

    private RawImageAspectRatioMaintainer viewportSizeMaintainer;

    private WebCamTexture webCamTexture;
	private WebCamDevice webCamDevice;

    /// <summary>
    /// Staging buffer sized to the full camera frame, used when reading the WebCamTexture into
    /// rgbaMat.
    /// </summary>
    private Color32[] colors;
    /// <summary>
    /// Sized to the crop when cropping is in effect; otherwise the same array as colors.
    /// </summary>
    private Color32[] outputColors;

    /// <summary>
    /// rgbaMat holds the raw frame and correctionMat the orientation-corrected frame used for both
    /// display and capture; init allocates both at camera size.
    /// </summary>
    private Mat rgbaMat;
    private Mat correctionMat;
    private Mat outputToScreenMat;

    public Text DebugText;

    Texture2D texture_;
    private bool initDone_;
    private int width_;
    private int height_;
    /// <summary>
    /// Set while the init coroutine runs, so Show does not start a second one.
    /// </summary>
    bool isInitializing_;

    public bool ShowDebugRoom = false;
    RoomManager debugRoom_;
    /// <summary>
    /// Lazily creates a room with geometry controls and switches the parent Canvas to world space,
    /// but only while ShowDebugRoom is on; otherwise it returns null. OnDisable destroys the room
    /// and returns the canvas to screen space overlay.
    /// </summary>
    RoomManager DebugRoom
    {
        get
        {
            if (debugRoom_ == null && ShowDebugRoom)
            {
                debugRoom_ = Singleton<ProjectEditor>.Instance.NewRoom();
                debugRoom_.ForceDefaultRoomSize(null, null);
                debugRoom_.HandleControlChangeRequest(new List<RoomManager.ControlType>() { RoomManager.ControlType.MoveGeometryControl });
                Canvas c = gameObject.GetComponentInParent<Canvas>();
                c.renderMode = RenderMode.WorldSpace;
                c.planeDistance = 10;
            }

            return debugRoom_;
        }
    }

    /// <summary>
    /// Orientation for which texture_ was last built; Update rebuilds the texture whenever the
    /// device orientation differs from it.
    /// </summary>
    DeviceOrientation lastKnownOrientation;
    /// <summary>
    /// Crop rectangle that GetCroppedRect overwrites and returns.
    /// </summary>
    private OpenCVForUnity.Rect cropRect;

	/// <summary>
	/// Peak noise level shown in DebugText; reset to 0 in OnEnable.
	/// </summary>
	private float maxNoise;
	/// <summary>
	/// Set when TakePhoto found the device moving; Update captures as soon as the noise falls below
	/// the meter limit.
	/// </summary>
	private bool waitingForQuiet;
    /// <summary>
    /// Blocks TakePhoto and the Update trigger while CapturePhoto runs.
    /// </summary>
    private bool capturing;

    public CameraNoiseMeter NoiseMeter;

    int fakeNoiseDir = 1;
    float fakeNoise = -1000.0f;

    AccelerometerReader reader;
    /// <summary>
    /// Looks up the AccelerometerReader on this object and caches it once found; when it is null,
    /// CameraOrientation falls back to Input.acceleration.
    /// </summary>
    AccelerometerReader Reader
    {
        get
        {
            if (reader == null)
            {
                reader = gameObject.GetComponent<AccelerometerReader>();
            }

            return reader;
        }
    }

    /// <summary>
    /// Runs once, unlike OnEnable, which runs on every Show, so the buttons get wired a single
    /// time.
    /// </summary>
    void Start()
    {
        lastKnownOrientation = Input.deviceOrientation;

        TakePhotoButton.onClick.AddListener(TakePhoto);
        CancelButton.onClick.AddListener(CancelPhoto);
    }
  
    /// <summary>
    /// Resets capture state on each enable: the photo button becomes clickable again after
    /// TakePhoto disabled it, and the meter and peak noise start fresh.
    /// </summary>
    void OnEnable ()
    {
        if (Reader != null)
        {
            Reader.Init();
        }

        waitingForQuiet = false;

        NoiseMeter.gameObject.SetActive(false);
        capturing = false;
        TakePhotoButton.interactable = true;
        maxNoise = 0;
    }

	/// <summary>
	/// Releases the camera texture, display texture and Mats, and clears both init flags so the
	/// next Show runs init from scratch.
	/// </summary>
	void OnDisable ()
	{	
		if (webCamTexture != null)
		{
			Destroy(webCamTexture);
			webCamTexture = null;
		}

		if (texture_ != null)
		{
			Destroy(texture_);
			texture_ = null;
		}

		if (debugRoom_ != null)
		{
			Destroy (debugRoom_.gameObject);
		}

        if (ShowDebugRoom)
        {
            Canvas c = gameObject.GetComponentInParent<Canvas>();
            if (c != null)
            {
                c.renderMode = RenderMode.ScreenSpaceOverlay;
            }
        }

		if (correctionMat != null) {
			correctionMat.Dispose();
			correctionMat = null;
		}

		if (outputToScreenMat != null) {
			outputToScreenMat.Dispose ();
			outputToScreenMat = null;
		}

		if (rgbaMat != null) {
			rgbaMat.Dispose();
			rgbaMat = null;
		}

		initDone_ = false;
		isInitializing_ = false;
    }

    /// <summary>
    /// Prefers the reader's orientation. Otherwise it takes the gravity vector, normalised when
    /// non-zero, negates y and z, and uses the result as the up direction of a rotation.
    /// </summary>
    Quaternion CameraOrientation
    {
        get
        {
            Vector3 a = Input.acceleration;
            if (Reader != null)
            {
                return Reader.CurrentCameraOrientation;
            }
            else
            {
                if (Input.acceleration.magnitude > 0)
                {
                    a = Input.acceleration.normalized;
                }

                Vector3 attitude = new Vector3(a.x,  -a.y, -a.z);
                return MakeQuaternionForRoomPhotoCamera(attitude);
            }
        }
    }

    /// <summary>
    /// Gets a rotation whose up axis points along the given vector by setting it on a throwaway
    /// GameObject and reading the rotation back. The vector is used as a direction, not as Euler
    /// angles.
    /// </summary>
    Quaternion MakeQuaternionForRoomPhotoCamera(Vector3 eulerAngles)
    {
        GameObject dummy = new GameObject();
        dummy.transform.up = eulerAngles;
        Quaternion rotation = dummy.transform.rotation;
        Destroy(dummy);

        return rotation;
    }

    /// <summary>
    /// Ignores presses while a capture is pending or running. If the absolute noise level is under
    /// NoiseMeter.MaxNoise, the photo is taken now. Otherwise the meter is shown and Update
    /// finishes the capture once the device settles. The button stays disabled until the panel is
    /// enabled again.
    /// </summary>
    public void TakePhoto()
    {
        if(waitingForQuiet || capturing){
            return;
        }

        TakePhotoButton.interactable = false;

		float noiseLevel = Reader.NoiseLevel;
		if(Mathf.Abs(noiseLevel) < NoiseMeter.MaxNoise)
		{
            NoiseMeter.UpdateMeter(0.0f);
            NoiseMeter.gameObject.SetActive(false);
            CapturePhoto();
		}else{
			NoiseMeter.UpdateMeter(noiseLevel);
			waitingForQuiet = true;
            NoiseMeter.gameObject.SetActive(true);
		}
    }

    private void CapturePhoto()
    {
        capturing = true;
        waitingForQuiet = false;
        NoiseMeter.gameObject.SetActive(false);

		// With no listener, nothing is built and the panel just hides.
		if (OnPhotoCaptured != null)
        {
			OpenCVForUnity.Rect cropRect = GetCroppedRect();

			Mat photoMat = null;
			bool scaled = false;
			// A crop that differs from the camera size means the screen aspect differs. The Mat
			// then becomes a view into a region of correctionMat, with the rect's axes swapped on
			// a tall screen.
			if (cropRect.width != webCamTexture.width || cropRect.height != webCamTexture.height) {
				FlipCropRectIfNeeded (ref cropRect);
				photoMat = new Mat (correctionMat, cropRect);
				scaled = true;
			} else {
                photoMat = correctionMat;
			}

            // The width is capped at MAX_PHOTO_WIDTH and the height scales by the same factor from
            // the display texture. E.g. a 1280-wide crop and a 720-high texture give width 1024
            // and height round(1024 / 1280 * 720) = 576.
            int width = photoMat.width() > MAX_PHOTO_WIDTH ? MAX_PHOTO_WIDTH : photoMat.width();
            int height = Mathf.RoundToInt((float)width / cropRect.width * texture_.height);
            if (photoMat.cols() != width || photoMat.rows() != height)
            {
                Imgproc.resize(photoMat, photoMat, new Size(width, height));
            }
            Texture2D outputTexture = new Texture2D(width, height, texture_.format, false);
			Utils.matToTexture2D (photoMat, outputTexture);

            Debug.Log("returning photo that is: " + outputTexture.width + "," + outputTexture.height);

            // The full image has already been copied out, so shrinking the same Mat to thumbnail
            // size here must stay after that copy.
            Imgproc.resize(photoMat, photoMat, new Size(256, 256));

            Texture2D thumbnailTexture = new Texture2D(ROOM_THUMB_WIDTH, ROOM_THUMB_HEIGHT, texture_.format, false);
            Utils.matToTexture2D(photoMat, thumbnailTexture);

            // Each ImageItem and FileItem gets a fresh id; the textures are saved through the item
            // after it is built.
            ImageItem image = new ImageItem() { Id = ModelExtensions.NewGuid(), 
             Image = new FileItem() { Id = ModelExtensions.NewGuid(), Url = "http://foo.com/image.png", Type = "image/png" }, 
             Thumbnail = new FileItem() { Id = ModelExtensions.NewGuid(), Url = "http://foo.com/thumb.png", Type = "image/png" } };
            image.SaveImageTexture(outputTexture);
            image.SaveThumbnailTexture(thumbnailTexture);

            // Orientation is sampled at capture time, not at the button press, so a delayed
            // capture records the settled pose.
            Quaternion camOrientation = CameraOrientation;
            Rotation rotation = new Rotation().Apply(camOrientation);

            // The camera gets a fixed position of (0, 50, 0) and a default scale; only the
            // rotation comes from the device.
            IO.Swagger.Model.TransformItem camTransform = new IO.Swagger.Model.TransformItem()
            {
                Position = new Position3D(){ X= 0, Y= 50, Z= 0 },
                Rotation = rotation,
                Scale = new Scale()
            };

			RoomPhoto photo = new RoomPhoto() { Id = ModelExtensions.NewGuid(), Image = image, CameraTransform = camTransform, Timestamp = DateTime.UtcNow };
            // Only a Mat created for a crop is disposed. When nothing was cropped, photoMat is
            // correctionMat itself, which the panel keeps until OnDisable.
            if (scaled)
            {
                photoMat.Dispose();
                photoMat = null;
            }

            OnPhotoCaptured(photo);

            Hide();
        }else{
            Hide ();
		}
        
        // Cleared after Hide, so OnEnable's reset and this line both leave capturing false.
        capturing = false;
    }

    /// <summary>
    /// Abandons any pending wait for quiet, notifies listeners and hides the panel.
    /// </summary>
    private void CancelPhoto()
    {
        waitingForQuiet = false;
        NoiseMeter.gameObject.SetActive(false);

        if (OnPhotoCancelled != null)
        {
            OnPhotoCancelled();
        }

        Hide();
    }

	/// <summary>
	/// Activating the object runs OnEnable. A camera that is already initialised just resumes
	/// playing; otherwise init starts unless it is already running.
	/// </summary>
	public void Show()
	{
        gameObject.SetActive (true);
        NoiseMeter.gameObject.SetActive (false);

        if (initDone_ && webCamTexture != null)
        {
			webCamTexture.Play ();
		} else {
            if (!isInitializing_)
            {
				StartCoroutine (init ());
			}
		}
	}

    /// <summary>
    /// Stops playback, then deactivates the object; OnDisable follows and destroys the camera
    /// texture and Mats.
    /// </summary>
    public void Hide()
    {
        NoiseMeter.gameObject.SetActive(false);

        if (webCamTexture != null && initDone_)
        {
			webCamTexture.Stop ();
		}

        gameObject.SetActive (false);
    }

	/// <summary>
	/// Null before init finishes and after OnDisable; replaced whenever the orientation changes.
	/// </summary>
	public override Texture2D GetTexture()
	{
		return texture_;
	}

	private IEnumerator init()
    {
        isInitializing_ = true;

		// Asks for a square MaxDimension x MaxDimension frame; the real size is read after the
		// first update.
		width_ = height_ = MaxDimension;

		Debug.Log("Will request webcam texture with dims: " + width_ + "," + height_);

        // On re-entry with an existing camera, stops it and disposes its Mats before they are
        // replaced.
        if (webCamTexture != null) {
			webCamTexture.Stop ();
			initDone_ = false;

			if (rgbaMat != null) rgbaMat.Dispose ();
			if (correctionMat != null) correctionMat.Dispose ();
		}

        // Takes the first device whose facing matches isFrontFacing.
        for (int cameraIndex = 0; cameraIndex < WebCamTexture.devices.Length; cameraIndex++)
        {
            if (WebCamTexture.devices[cameraIndex].isFrontFacing == isFrontFacing)
            {
                Debug.Log(cameraIndex + " name " + WebCamTexture.devices[cameraIndex].name + " isFrontFacing " + WebCamTexture.devices[cameraIndex].isFrontFacing);
                webCamDevice = WebCamTexture.devices[cameraIndex];
                webCamTexture = new WebCamTexture(webCamDevice.name, width_, height_);
                break;
            }
        }

		// Falls back to the first listed device when none matches.
		if (webCamTexture == null)
		{
			webCamDevice = WebCamTexture.devices[0];
			webCamTexture = new WebCamTexture(webCamDevice.name, width_, height_);			
		}

		Debug.Log("width " + webCamTexture.width + " height " + webCamTexture.height + " fps " + webCamTexture.requestedFPS);

		// Starts the camera
		webCamTexture.Play();
		
		while (true)
		{
			//If you want to use webcamTexture.width and webcamTexture.height on iOS, you have to wait until webcamTexture.didUpdateThisFrame == 1, otherwise these two values will be equal to 16. (http://forum.unity3d.com/threads/webcamtexture-and-error-0x0502.123922/)
			if (webCamTexture.didUpdateThisFrame)
			{
				Debug.Log("width " + webCamTexture.width + " height " + webCamTexture.height + " fps " + webCamTexture.requestedFPS);
				Debug.Log("videoRotationAngle " + webCamTexture.videoRotationAngle + " videoVerticallyMirrored " + webCamTexture.videoVerticallyMirrored +" isFrongFacing "+ webCamDevice.isFrontFacing);

				// cropRect is seeded with the full frame before GetCroppedRect recomputes it from
				// the screen and camera aspects.
				cropRect = new OpenCVForUnity.Rect(0, 0, webCamTexture.width, webCamTexture.height);
				OpenCVForUnity.Rect croppedRect = GetCroppedRect();

				colors = new Color32[webCamTexture.width * webCamTexture.height];

				if (croppedRect.width != webCamTexture.width || croppedRect.height != webCamTexture.height)
				{
					outputColors = new Color32[(int)croppedRect.width * (int)croppedRect.height];
					Debug.Log ("Crop Rect Colors: " + croppedRect.ToString());
				} else {
					outputColors = colors;
					Debug.Log ("Camera and screen match - no need for special crop rect colors");
				}

				// A Mat takes rows, then columns, so height comes first.
				rgbaMat = new Mat ((int)webCamTexture.height, (int)webCamTexture.width, CvType.CV_8UC4);
				correctionMat = new Mat ((int)webCamTexture.height, (int)webCamTexture.width, CvType.CV_8UC4);
				RemakeTargetTexture();

				OutputImage.texture = texture_;
				OutputImage.material.mainTexture = texture_;

				initDone_ = true;

				break;
			}
			else
			{
				yield return 0;
			}
		}

		// Hands this panel to the aspect-ratio helper, when one is present, so the RawImage
		// follows the texture's proportions.
		viewportSizeMaintainer = OutputImage.gameObject.GetComponent<RawImageAspectRatioMaintainer>();
		if (viewportSizeMaintainer != null)
		{
			viewportSizeMaintainer.OptionalTextureSource = this;
			viewportSizeMaintainer.UpdateAspectRatioToMatchTexture();
		}

		isInitializing_ = false;
	}

	/// <summary>
	/// Rebuilds texture_ for the current orientation. In portrait with a crop, width and height are
	/// swapped to match the rect that FlipCropRectIfNeeded swaps on a tall screen. Uncropped frames
	/// and other orientations use the rect as it is. Update destroys the old texture before calling
	/// this.
	/// </summary>
	private void RemakeTargetTexture()
	{
		lastKnownOrientation = Input.deviceOrientation;

		OpenCVForUnity.Rect croppedRect = GetCroppedRect();
        Debug.Log("Remake Texture = Rect : " + croppedRect.ToString());

        switch (lastKnownOrientation)
        {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                bool cropped = croppedRect.width != webCamTexture.width || croppedRect.height != webCamTexture.height;
                texture_ = cropped ? new Texture2D((int)croppedRect.height, (int)croppedRect.width, TextureFormat.RGBA32, false)
                                   : new Texture2D((int)croppedRect.width, (int)croppedRect.height, TextureFormat.RGBA32, false);
                break;
            default:
                texture_ = new Texture2D((int)croppedRect.width, (int)croppedRect.height, TextureFormat.RGBA32, false);
                break;
        }
    }

    void Update()
    {	
		if (!initDone_)
			return;

		// The texture's dimensions may swap with orientation, so it is rebuilt here before any
		// frame is uploaded into it.
		if (Input.deviceOrientation != lastKnownOrientation)
		{
            if (texture_ != null)
            {
                Destroy(texture_);
            }
            RemakeTargetTexture();
        }

        // Only new frames are converted. LandscapeLeft frames are flipped on both axes, a
        // 180-degree turn; all other orientations are copied unchanged.
        if (webCamTexture.didUpdateThisFrame)
        {
			Utils.webCamTextureToMat (webCamTexture, rgbaMat, colors);
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.LandscapeRight:
                    rgbaMat.copyTo(correctionMat);
                    break;
                case DeviceOrientation.LandscapeLeft:
                    Core.flip (rgbaMat, correctionMat, -1);
                    break;
                default:
                    rgbaMat.copyTo(correctionMat);
                    break;
            }

			// The cropped region is cut from correctionMat and uploaded with outputColors, which
			// init sized to the crop.
			OpenCVForUnity.Rect croppedRect = GetCroppedRect ();
			if (croppedRect.width != webCamTexture.width || croppedRect.height != webCamTexture.height) {

				FlipCropRectIfNeeded (ref croppedRect);
				Mat croppedMat = new Mat (correctionMat, croppedRect);
				Utils.matToTexture2D (croppedMat, texture_, outputColors);

			} else {
				Utils.matToTexture2D (correctionMat, texture_, outputColors);
			}

            OutputImage.texture = texture_;
            OutputImage.material.mainTexture = texture_;
        }

		// Noise is checked every frame, even without a new camera frame, so a pending capture
		// fires on the first frame whose absolute noise is under the meter limit.
		float noiseLevel = Reader.NoiseLevel;
		if (Mathf.Abs(noiseLevel) > maxNoise) {
			maxNoise = noiseLevel;
		}

		DebugText.text = "N: " + noiseLevel + " (" + maxNoise + ")";

        if (capturing == false)
        {
            NoiseMeter.UpdateMeter(noiseLevel);
			if(capturing == false && 
			   waitingForQuiet && 
			   Mathf.Abs(noiseLevel) < NoiseMeter.MaxNoise) {
				CapturePhoto();
			}
        } 
    }

	/// <summary>
	/// Leaves the rect alone in landscape orientations or on a screen wider than it is tall.
	/// Otherwise it swaps width with height and x with y, e.g. (160, 0, 960, 720) becomes (0, 160,
	/// 720, 960).
	/// </summary>
	private void FlipCropRectIfNeeded(ref OpenCVForUnity.Rect croppedRect)
	{
		float screenWidth = Camera.main.pixelWidth;
		float screenHeight = Camera.main.pixelHeight;

		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft ||
		    Input.deviceOrientation == DeviceOrientation.LandscapeRight ||
		    screenWidth > screenHeight) {
			return;
		}

		int temp = croppedRect.height;
		croppedRect.height = croppedRect.width;
		croppedRect.width = temp;

		temp = croppedRect.x;
		croppedRect.x = croppedRect.y;
		croppedRect.y = temp;
	}

	/// <summary>
	/// Finds the centred region of the camera frame that matches the screen's short-to-long side
	/// ratio. If that ratio is within 0.1 of the camera's height/width, the whole frame is used.
	/// E.g. a 1280x720 camera has ratio 0.5625, so a 0.5 screen keeps the full frame.
	/// </summary>
	private OpenCVForUnity.Rect GetCroppedRect()
	{
        float screenWidth = Camera.main.pixelWidth;
        float screenHeight = Camera.main.pixelHeight;
		float tolerance = 0.1f;
		float cameraAspect = screenWidth > screenHeight ? screenHeight / screenWidth : screenWidth / screenHeight;

		float webCamTextureAspect = (float)webCamTexture.height / (float)webCamTexture.width;
		if (cameraAspect >= (webCamTextureAspect - tolerance) && 
		    cameraAspect <= (webCamTextureAspect + tolerance))
		{
			cropRect.x = cropRect.y = 0;
			cropRect.width = webCamTexture.width;
			cropRect.height = webCamTexture.height;
		}
		else
		{
			// Starts from the full camera height: with a 0.75 screen ratio, 720 / 0.75 gives 960
			// wide, centred at x = (1280 - 960) / 2 = 160, y = 0.
			cropRect.height = webCamTexture.height;
            cropRect.width = (int)((float)webCamTexture.height * (1.0f/cameraAspect));
            // If the width overflows, the full width is used and the height shrinks instead: a 0.4
            // ratio gives 1800 > 1280, so the rect is 1280 x 512 with y = (720 - 512) / 2 = 104.
            if (cropRect.width > webCamTexture.width) {
                cropRect.width = webCamTexture.width;
                cropRect.height = (int)((float)webCamTexture.width * cameraAspect);
            }
            cropRect.x = cropRect.width < webCamTexture.width ? (int)((webCamTexture.width - cropRect.width) / 2) : 0;
            cropRect.y = cropRect.height < webCamTexture.height ? (int)((webCamTexture.height - cropRect.height) / 2) : 0;
        }

		return cropRect;
	}
}
