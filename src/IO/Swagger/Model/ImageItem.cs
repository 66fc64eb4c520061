/*
 * ImageItem pairs an image file with an optional thumbnail file (Thumbnail comes from MediaItem),
 * keeping decoded textures in memory and copies on disk under Application.persistentDataPath. A
 * texture is taken from memory first, then from the local file, and only then downloaded from the
 * file's Url, with the download saved to disk. Cache fetches the image and then the thumbnail, and
 * GetCacheLevel reports Full once the needed files are on disk. Delete releases the textures
 * before removing the files. CloneWithFiles gives the copy fresh ids and duplicates the files, so
 * either item can be deleted without touching the other's files.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// ImageItem
  /// </summary>
  [DataContract]
  public class ImageItem : MediaItem {

    /// <summary>
    /// Initializes the <see cref="ImageItem" /> class.
    /// </summary>
    public ImageItem() {}
  
    /// <summary>
    /// Gets or Sets Image
    /// </summary>
    [DataMember(Name="image", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "image")]
    public FileItem Image { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ImageItem {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Thumbnail: ").Append(Thumbnail).Append("\n");
      sb.Append("  Image: ").Append(Image).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }

    /// <summary>
    /// Gets the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson() {
      return JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    public Texture2D ImageTexture { get; set; }

    public Texture2D ThumbnailTexture { get; set; }

    /// <summary>
    /// The setter lambda keeps the result in ImageTexture, so a later call returns it without
    /// touching disk or network; a failed load stores null and the next call tries again.
    /// </summary>
    public void LoadImage(Action<Texture2D> onLoaded)
    {
      LoadFileTexture(Image, ImageTexture, (Texture2D texture) => { ImageTexture = texture; }, onLoaded);
    }

    public void LoadThumbnail(Action<Texture2D> onLoaded)
    {
      LoadFileTexture(Thumbnail, ThumbnailTexture, (Texture2D texture) => { ThumbnailTexture = texture; }, onLoaded);
    }

    /// <summary>
    /// Destroy frees the Unity texture object; clearing the property makes the next LoadImage read
    /// the file from disk again.
    /// </summary>
    public void UnloadImage()
    {
      if (ImageTexture != null)
      {
        UnityEngine.Object.Destroy(ImageTexture);
      }
      ImageTexture = null;
    }

    public void UnloadThumbnail()
    {
      if (ThumbnailTexture != null)
      {
        UnityEngine.Object.Destroy(ThumbnailTexture);
      }
      ThumbnailTexture = null;
    }

    public void EnsureImageCached(Action onDone)
    {
      EnsureFileCached(Image, onDone);
    }

    public void EnsureThumbnailCached(Action onDone)
    {
      EnsureFileCached(Thumbnail, onDone);
    }

    public bool ImageIsCached()
    {
      return ImageTextureFileExists();
    }

    /// <summary>
    /// Image must be non-null, since its file name decides where the texture is written.
    /// </summary>
    public void SaveImageTexture(Texture2D texture)
    {
      ImageTexture = texture;
      texture.Save(Image.GetFilename());
    }

    public void SaveThumbnailTexture(Texture2D texture)
    {
      ThumbnailTexture = texture;
      texture.Save(Thumbnail.GetFilename());
    }

    public bool ImageTextureFileExists()
    {
      return Image != null && File.Exists(ImageTextureFilePath());
    }

    public string ImageTextureFilePath()
    {
      return Path.Combine(Application.persistentDataPath, Image.GetFilename());
    }

    // The local file when it is there, else the server url.
    public string LoadableImageTextureFilePath()
    {
      // Before a download this returns the server Url; after a successful download it returns the
      // local path.
      return ImageTextureFileExists() ? ImageTextureFilePath() : Image.Url;
    }

    public void DeleteImageItemFromDisk()
    {
      if (Image != null)
      {
        TextureExtensions.DeleteTexture(Image.GetFilename());
      }
      if (Thumbnail != null)
      {
        TextureExtensions.DeleteTexture(Thumbnail.GetFilename());
      }
    }

    public string GetSourceFileName()
    {
      return Image != null ? Image.Url : null;
    }

    /// <summary>
    /// If the files are already on disk, the callback runs at once. Otherwise only a call for which
    /// CacheQueue.Add returns true starts the downloads, and CallAndClear runs the queued callbacks
    /// once both steps finish.
    /// </summary>
    public override void Cache(ServerObject.CacheLevel level, Action cachingComplete)
    {
      if (GetCacheLevel() == ServerObject.CacheLevel.Full)
      {
        cachingComplete.Invoke();
      }
      else if (CacheQueue.Add(cachingComplete))
      {
        SendCacheMessage("DL Image: " + GetSourceFileName());
        EnsureImageCached(() =>
        {
          EnsureThumbnailCached(() =>
          {
            CacheQueue.CallAndClear();
          });
        });
      }
    }

    public override ServerObject.CacheLevel GetCacheLevel()
    {
      // A missing thumbnail counts as cached, but the image file must exist; for example, image on
      // disk and Thumbnail null gives Full.
      if (ImageIsCached() && (Thumbnail == null || File.Exists(Path.Combine(Application.persistentDataPath, Thumbnail.GetFilename()))))
      {
        return ServerObject.CacheLevel.Full;
      }
      return ServerObject.CacheLevel.None;
    }

    public override void Delete()
    {
      UnloadImage();
      UnloadThumbnail();
      DeleteImageItemFromDisk();
    }

    // A copy with new ids whose files are copies of this item's files.
    public ImageItem CloneWithFiles()
    {
      // MemberwiseClone shares references, so the textures are cleared to keep the two items from
      // destroying the same texture. The file items are replaced because file names come from
      // their ids.
      ImageItem copy = (ImageItem)MemberwiseClone();
      copy.Id = ModelExtensions.NewGuid();
      copy.ImageTexture = null;
      copy.ThumbnailTexture = null;
      copy.Image = CopyFile(Image);
      copy.Thumbnail = CopyFile(Thumbnail);
      return copy;
    }

    private static FileItem CopyFile(FileItem file)
    {
      if (file == null)
      {
        return null;
      }
      FileItem copy = new FileItem()
      {
        Id = ModelExtensions.NewGuid(),
        Url = file.Url,
        Type = file.Type
      };
      // The file is copied only if the source is on disk and overwrites any file already at the
      // target; otherwise the copy downloads again from the shared Url when needed.
      string sourcePath = Path.Combine(Application.persistentDataPath, file.GetFilename());
      if (File.Exists(sourcePath))
      {
        File.Copy(sourcePath, Path.Combine(Application.persistentDataPath, copy.GetFilename()), true);
      }
      return copy;
    }

    // Loads a file's texture from the disk, else downloads and saves it; null on failure.
    private void LoadFileTexture(FileItem file, Texture2D loaded, Action<Texture2D> store, Action<Texture2D> onLoaded)
    {
      // A texture already in memory is returned as it is, without calling store.
      if (loaded != null)
      {
        onLoaded(loaded);
        return;
      }
      if (file == null)
      {
        onLoaded(null);
        return;
      }
      Action<Texture2D> done = (Texture2D texture) =>
      {
        store(texture);
        onLoaded(texture);
      };
      // The local copy is read when present, so the network is used only for files not yet saved.
      if (File.Exists(Path.Combine(Application.persistentDataPath, file.GetFilename())))
      {
        TextureExtensions.LoadTexture(file.GetFilename(), done);
      }
      else
      {
        Download(file, done);
      }
    }

    // Downloads a file to the disk, unless it is there already.
    private void EnsureFileCached(FileItem file, Action onDone)
    {
      if (file == null || File.Exists(Path.Combine(Application.persistentDataPath, file.GetFilename())))
      {
        if (onDone != null)
        {
          onDone();
        }
        return;
      }
      // Only the saved file is needed here, so the decoded texture is destroyed to free memory.
      Download(file, (Texture2D texture) =>
      {
        if (texture != null)
        {
          UnityEngine.Object.Destroy(texture);
        }
        if (onDone != null)
        {
          onDone();
        }
      });
    }

    private void Download(FileItem file, Action<Texture2D> onDone)
    {
      // A null or empty Url reports null and saves nothing.
      if (string.IsNullOrEmpty(file.Url))
      {
        onDone(null);
        return;
      }
      TextureExtensions.LoadTextureFromUrl(file.Url, (Texture2D texture) =>
      {
        if (texture != null)
        {
          // The file is written only for a texture that loaded, so a failed download leaves no
          // file and a later call retries.
          texture.Save(file.GetFilename());
        }
        onDone(texture);
      });
    }
  }
}
