// Stand-in for UnityEngine.WebCamTexture: the device camera, played from the image file named by the
// environment variable GENIE_CAMERA_IMAGE (each frame is that image); without it there is no device.
using System;
using System.IO;

namespace UnityEngine
{
    // width and height are the requested size until Play, then the frame's size.
    public sealed class WebCamTexture : Texture
    {
        const string ImageVariable = "GENIE_CAMERA_IMAGE";
        const string DeviceName = "Genie Camera";

        Color32[] frame;
        bool playing;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        public static WebCamDevice[] devices
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(ImageVariable);
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return new WebCamDevice[0];
                return new[] { new WebCamDevice { name = DeviceName, isFrontFacing = false } };
            }
        }

        public float requestedFPS { get; set; }

        public int videoRotationAngle => 0;

        public bool videoVerticallyMirrored => false;

        // True every frame while playing: the image is always a fresh frame.
        public bool didUpdateThisFrame => playing && frame != null;

        public void Play()
        {
            string path = Environment.GetEnvironmentVariable(ImageVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            Texture2D image = new Texture2D(2, 2);
            if (image.LoadImage(File.ReadAllBytes(path)))
            {
                frame = image.GetPixels32();
                m_Width = image.width;
                m_Height = image.height;
                playing = true;
            }
            Destroy(image);
        }

        public void Stop()
        {
            playing = false;
        }

        // Pixels of the current frame, row 0 at the bottom.
        public Color32[] GetPixels32(Color32[] colors = null)
        {
            if (frame == null)
                return colors ?? new Color32[0];
            if (colors == null || colors.Length != frame.Length)
                colors = new Color32[frame.Length];
            Array.Copy(frame, colors, frame.Length);
            return colors;
        }
    }
}
