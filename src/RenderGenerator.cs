/*
 * Renders chosen scene objects through a camera into an OpenCV Mat plus a Texture2D copy, either
 * as a colour render or as a single-channel mask. Each entry point switches objects on and swaps
 * their materials, then waits for the end of the frame. It then runs GenerateRenderMat as a nested
 * coroutine, which renders the camera manually, reads the pixels back after another end-of-frame
 * wait and hands both results to a callback. Active flags and materials are left as set
 * afterwards.
 */
using OpenCVForUnity;
using System;
using System.Collections;
using UnityEngine;

public class RenderGenerator : Singleton<RenderGenerator>
{
    [SerializeField]
    public Material AllWhiteMaterial;
    [SerializeField]
    public Material MaskMaterial;

    int CameraCullingMask;

    void Start()
    {
    }

    public IEnumerator GenerateRenderInPlace(Vector2 textureSize, GameObject[] objectsIncludedInRender, GameObject[] obfuscationObjects, Material obfuscationMaterial, Camera renderCamera, Action<Mat, Texture2D> renderCreatedCallback)
    {
        Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
        for (int i = 0; i < objectsIncludedInRender.Length; ++i)
        {
            if (objectsIncludedInRender[i] != null)
            {
                objectsIncludedInRender[i].SetActive(true);
            }
        }

        if (obfuscationObjects != null)
        {
            for (int i = 0; i < obfuscationObjects.Length; ++i)
            {
                if (obfuscationObjects[i] != null)
                {
                    obfuscationObjects[i].SetActive(true);
                    obfuscationObjects[i].GetComponent<Renderer>().material = obfuscationMaterial;
                }
            }
        }

        yield return new WaitForEndOfFrame();

        yield return GenerateRenderMat(textureSize, renderCamera, CvType.CV_8UC3, renderCreatedCallback);
        Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
    }

    public IEnumerator GenerateMaskInPlace(Vector2 textureSize, GameObject[] objectsIncludedInMask, GameObject[] obfuscationObjects, Camera renderCamera, Action<Mat, Texture2D> maskCreatedCallback)
    {
        Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
        for (int i = 0; i < objectsIncludedInMask.Length; ++i)
        {
            objectsIncludedInMask[i].SetActive(true);
            objectsIncludedInMask[i].GetComponent<Renderer>().material = AllWhiteMaterial;
        }

        for (int i = 0; i < obfuscationObjects.Length; ++i)
        {
            obfuscationObjects[i].SetActive(true);
            obfuscationObjects[i].GetComponent<Renderer>().material = MaskMaterial;
        }

        yield return new WaitForEndOfFrame();

        yield return GenerateRenderMat(textureSize, renderCamera, CvType.CV_8UC1, maskCreatedCallback);
        Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
    }

    public IEnumerator GenerateRenderMat(Vector2 textureSize, Camera renderCamera, int type, Action<Mat, Texture2D> renderCreatedCallback)
    {
        // The this check uses Unity's destroyed-object equality, so a coroutine that outlives its
        // component exits. In that case, or with no camera, the callback is never called. The
        // camera must already have a targetTexture.
        if (this != null && renderCamera != null)
        {
            Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
            bool wasEnabled = renderCamera.enabled;

            // Disabling the camera means it draws only through the explicit Render call below; its
            // earlier enabled state is put back afterwards.
            renderCamera.enabled = false;
            RenderTexture originalRenderTexture = RenderTexture.active;
            RenderTexture renderTexture = renderCamera.targetTexture;

            // A size mismatch replaces the camera's target with a new texture of the requested
            // size and a 24-bit depth buffer.
            if (renderTexture.width != (int)textureSize.x || renderTexture.height != (int)textureSize.y)
            {
                renderTexture = new RenderTexture((int)textureSize.x, (int)textureSize.y, 24);
                renderCamera.targetTexture.Release();
                renderCamera.targetTexture = renderTexture;
            }
            RenderTexture.active = renderTexture;
            //Render a frame:
            renderCamera.Render();

            RenderTexture.active = originalRenderTexture;

            renderCamera.enabled = wasEnabled;

            //wait for frame to complete
            yield return new WaitForEndOfFrame();

            originalRenderTexture = RenderTexture.active;
            RenderTexture.active = renderTexture;
            Texture2D textureCopy = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, renderTexture.autoGenerateMips);
            textureCopy.ReadPixels(new UnityEngine.Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            textureCopy.Apply();
            RenderTexture.active = originalRenderTexture;
            // Rows come from the height and columns from the width, so a 1920x1080 request gives a
            // 1080-row, 1920-column Mat.
            Mat renderMat = new Mat((int)textureSize.y, (int)textureSize.x, type);
            Utils.texture2DToMat(textureCopy, renderMat);

            //convert color renders to HSV
            if (type == CvType.CV_8UC3)
            {
                Imgproc.cvtColor(renderMat, renderMat, Imgproc.COLOR_RGB2HSV);
            }
            Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
            // The profiler span ends before the callback, so work done in the callback is not
            // counted.
            renderCreatedCallback(renderMat, textureCopy);
        }
    }
}
