/*
 * Saves, loads and deletes textures under Application.persistentDataPath, and stamps a logo onto
 * an image with OpenCV Mats. Each save clears the LeanLoader cache entry for the file URI, the
 * same URI form that LoadTexture loads from. URL loads are queued with BufferedTextureLoader
 * instead. AddBrandMark and the Mat Save both go through temporary textures, which they destroy
 * after writing.
 */
using UnityEngine;
using System.IO;
using System;

using OpenCVForUnity;

public static class TextureExtensions
{
  /// <summary>
  /// One day in seconds, passed as the cache life on every LoadTexture call; it is static and
  /// writable, so a change applies to all later loads.
  /// </summary>
  public static int cacheLifeInSeconds = 86400;

  // Texture2D Methods
  public static void Save(this Texture2D texture, string filename)
  {
    if (texture == null)
    {
      Debug.Log("Trying to save a null texture - not allowed");
      return;
    }
    // Only these four uncompressed formats are encoded; any other format is logged and nothing is
    // written.
    if (texture.format != TextureFormat.ARGB32 && texture.format != TextureFormat.RGBA32 && texture.format != TextureFormat.RGB24 && texture.format != TextureFormat.Alpha8)
    {
      Debug.Log("Trying to encode texture that is in wrong format. " + texture.format);
      return;
    }
    var bytes = texture.EncodeToPNG();
    var path = Path.Combine(Application.persistentDataPath, filename);
    File.WriteAllBytes(path, bytes);
    // After the file is overwritten, the LeanLoader cache entry keyed by its file URI is cleared.
    var pathURL = new System.Uri(path);
    LeanLoader.deleteCache(pathURL.AbsoluteUri);
  }

  public static void SaveToJPG(this Texture2D texture, string filename, int quality = 100)
  {
    if (texture == null)
    {
      Debug.Log("Trying to save a null texture - not allowed");
      return;
    }
    if (texture.format != TextureFormat.ARGB32 && texture.format != TextureFormat.RGBA32 && texture.format != TextureFormat.RGB24 && texture.format != TextureFormat.Alpha8)
    {
      Debug.Log("Trying to encode texture that is in wrong format. " + texture.format);
      return;
    }
    var bytes = texture.EncodeToJPG(quality);
    var path = Path.Combine(Application.persistentDataPath, filename);
    File.WriteAllBytes(path, bytes);
    var pathURL = new System.Uri(path);
    LeanLoader.deleteCache(pathURL.AbsoluteUri);
  }

  /// <summary>
  /// A null filename or a missing file calls onLoad with null straight away. Otherwise the texture
  /// arrives through LeanLoader's onLoad, read from the file with mipmaps generated and
  /// LeanLoader's cache off.
  /// </summary>
  public static void LoadTexture(this string filename, System.Action<Texture2D> onLoad = null)
  {
    if (filename == null)
    {
      if (onLoad != null)
        onLoad(null);
      return;
    }
    var path = Path.Combine(Application.persistentDataPath, filename);
    var pathURL = new System.Uri(path);
    if (!File.Exists(path))
    {
      if (onLoad != null)
        onLoad(null);
      return;
    }
    // Using LeanLoader as it can load textures that are not predefined in project
    LeanLoader.load(pathURL.AbsoluteUri, new LLOptions().setCacheLife(cacheLifeInSeconds).setGenerateMipMaps(true).setUseFile(true).setUseCache(false).setOnLoad((texture) =>
    {
      if (onLoad != null)
        onLoad(texture);

    }));
  }

  /// <summary>
  /// Unlike LoadTexture, the URL is used as given rather than combined with persistentDataPath.
  /// </summary>
  public static void LoadTextureFromUrl(string textureUrl, System.Action<Texture2D> onLoad = null)
  {
    if (textureUrl == null)
    {
      Debug.LogError(">>>> Attempting to load a null texture url!");
      if (onLoad != null)
        onLoad(null);
      return;
    }
    BufferedTextureLoader.Instance.EnqueueTextureLoad(textureUrl, onLoad);
  }

  public static void DeleteTexture(string filename)
  {
    var path = Path.Combine(Application.persistentDataPath, filename);
    File.Delete(path);
  }

  /// <summary>
  /// The extension must carry its own dot: ("42", ".png") gives "FileItem.42.png".
  /// </summary>
  public static string GetFullFileName(string fileId, string extension)
  {
    return "FileItem." + fileId + extension;
  }

  /// <summary>
  /// Copies every pixel into a new ARGB32 texture without mipmaps, with blue set to 0, and destroys
  /// the source. The caller owns the returned texture and must not use the source afterwards.
  /// </summary>
  private static Texture2D ConvertToNormalAndDestroy(Texture2D source)
  {
    Texture2D newTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
    Color[] pixels = source.GetPixels();
    for (int i = 0; i < pixels.Length; i++)
    {
      pixels[i].b = 0.0f;
    }
    newTexture.SetPixels(pixels);
    newTexture.Apply();
    GameObject.Destroy(source);
    return newTexture;
  }

  public static void AddBrandMark(this Texture2D background, Texture2D logo, string filename)
  {
    const int BRAND_MARK_WIDTH = 194; // WIDTH/HEIGHT ratio 4:1
    const int BRAND_MARK_HEIGHT = 50; 
    const int BRAND_MARK_SPACING = 2; // px
    const int BRAND_MARK_BORDER = 5; // px
    // The white box is 198×54, so the background must be at least 203×59 once the 5 px border is
    // added.
    const int BACKGROUND_WIDTH = BRAND_MARK_WIDTH + (2 * BRAND_MARK_SPACING);
    const int BACKGROUND_HEIGHT = BRAND_MARK_HEIGHT + (2 * BRAND_MARK_SPACING);

    if (background == null || background.width < (BACKGROUND_WIDTH + BRAND_MARK_BORDER) ||
        background.height < (BACKGROUND_HEIGHT + BRAND_MARK_BORDER))
    {
      Debug.LogError("Background is null, or too small: ");
      return;
    }

    // Convert textures to OpenCV format
    Mat backgroundMat = new Mat(background.height, background.width, CvType.CV_8UC4);
    Utils.texture2DToMat(background, backgroundMat);
    Mat logoMat = new Mat(logo.height, logo.width, CvType.CV_8UC4);
    Utils.texture2DToMat(logo, logoMat);

    // Calculate the target area of the background texture
    Mat whiteRect = new Mat(BACKGROUND_HEIGHT, BACKGROUND_WIDTH, CvType.CV_8UC4, new Scalar(255, 255, 255, 255));
    // The box sits 5 px in from the largest row and column of the Mat: for a 1024×768 background,
    // x is 821 and y is 709.
    OpenCVForUnity.Rect bgAreaRect = new OpenCVForUnity.Rect(backgroundMat.cols() - (BACKGROUND_WIDTH + BRAND_MARK_BORDER), 
                               backgroundMat.rows() - (BACKGROUND_HEIGHT + BRAND_MARK_BORDER), 
                               BACKGROUND_WIDTH, 
                               BACKGROUND_HEIGHT);
    // A sub-Mat shares pixel data with backgroundMat, so writing into bgArea changes backgroundMat
    // directly.
    Mat bgArea = new Mat(backgroundMat, bgAreaRect);

    // Blend in the white rectangle 
    double alpha = 0.4; 
    // Each channel becomes 0.4×255 + 0.6×background, so a value of 100 becomes 162, which lightens
    // the box behind the logo.
    Core.addWeighted(whiteRect, alpha, bgArea, 1 - alpha, 0.0, bgArea);
    whiteRect.Dispose(); // Dispose of temporary mat

    // Resize the brand mark if bigger than what fits into the white box
    float logoWHratio = (float)logo.width / logo.height;
    float brandMarkWHratio = (float)BRAND_MARK_WIDTH / BRAND_MARK_HEIGHT;
    // Larger logos shrink to fit 194×50 and keep their ratio. A 400×50 logo (ratio 8, above 3.88)
    // becomes 194×24, and a 100×100 logo becomes 50×50. Smaller logos keep their size.
    if (logo.width > BRAND_MARK_WIDTH || logo.height > BRAND_MARK_HEIGHT)
    {
      int markWidth = BRAND_MARK_WIDTH;
      int markHeight = BRAND_MARK_HEIGHT;
      if (logoWHratio > brandMarkWHratio)
      {
        markHeight = Mathf.FloorToInt(markWidth * (1f / logoWHratio));
      }
      else
      {
        markWidth = Mathf.FloorToInt(markHeight * logoWHratio);
      }
      Imgproc.resize(logoMat, logoMat, new Size(markWidth, markHeight), 0, 0, Imgproc.INTER_CUBIC);
    }

    // This rect is inset 2 px inside the white box. A logo smaller than 194×50 is drawn from the
    // rect's first row and column, not centred.
    OpenCVForUnity.Rect brandMarkRect = new OpenCVForUnity.Rect(backgroundMat.cols() - (BACKGROUND_WIDTH + BRAND_MARK_BORDER) + BRAND_MARK_SPACING,
                                  backgroundMat.rows() - (BACKGROUND_HEIGHT + BRAND_MARK_BORDER) + BRAND_MARK_SPACING,
                                  BRAND_MARK_WIDTH, BRAND_MARK_HEIGHT);
    bgArea = new Mat(backgroundMat, brandMarkRect);
    byte[] logoPx = new byte[4];
    byte[] resultPx = new byte[4];
    byte[] bgPx = new byte[4];

    // Iterate through the logo mat and alpha-blend it on top of the background
    for (int row = 0; row < Math.Min(bgArea.rows(), logoMat.rows()); row++)
    {
      // Bounding by both Mats keeps reads and writes inside the resized logo and the 194×50 area.
      for (int col = 0; col < Math.Min(bgArea.cols(), logoMat.cols()); col++)
      {
        // Get the RGBA values of the current texel
        logoMat.get(row, col, logoPx);
        // Fully transparent texels are skipped, and the rest blend by alpha. For example, logo
        // alpha 128 and logo channel 0 over background 200 give 200×127/255 ≈ 99.6, which
        // truncates to 99.
        if (logoPx[3] > 0)
        {
          double alphaBlending = (double)(logoPx[3] / 255.0);
          bgArea.get(row, col, bgPx);
          resultPx[0] = (byte)(bgPx[0] * (1.0 - alphaBlending) + logoPx[0] * alphaBlending);
          resultPx[1] = (byte)(bgPx[1] * (1.0 - alphaBlending) + logoPx[1] * alphaBlending);
          resultPx[2] = (byte)(bgPx[2] * (1.0 - alphaBlending) + logoPx[2] * alphaBlending);
          resultPx[3] = 255; // No transparency in background
          bgArea.put(row, col, resultPx);
        }
      }
    }
    // Only the saved file carries the mark, and the background texture is left unchanged. If the
    // background's format is not one that SaveToJPG accepts, nothing is written.
    Texture2D resultTexture = new Texture2D(background.width, background.height, background.format, false);
    Utils.matToTexture2D(backgroundMat, resultTexture);
    resultTexture.SaveToJPG(filename);

    // Dispose of all temporary Mats
    backgroundMat.Dispose(); backgroundMat = null;
    logoMat.Dispose(); logoMat = null;
    GameObject.Destroy(resultTexture); resultTexture = null;
  }

  // Mat Methods
  public static void Save(this Mat matToSave, string filename)
  {
    // A null Mat returns without logging. Otherwise the Mat goes through a temporary ARGB32
    // texture, a format Save accepts, which is destroyed after writing.
    if (matToSave == null)
    {
      return;
    }
    Profiler.Instance.LogMethodStart("");
    Texture2D textureToSave = new Texture2D(matToSave.cols(), matToSave.rows(), TextureFormat.ARGB32, false);
    Utils.matToTexture2D(matToSave, textureToSave);
    textureToSave.Save(filename);
    GameObject.Destroy(textureToSave);
    Profiler.Instance.LogMethodEnd("");
  }

}
