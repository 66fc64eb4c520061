using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// TextureItem
  /// </summary>
  [DataContract]
  public class TextureItem : ImageItem {

    /// <summary>
    /// Count of current users of this texture; Reference and DeReference change it, and nothing
    /// here frees the image when it reaches zero.
    /// </summary>
    protected int refCount;

    /// <summary>
    /// Initializes the <see cref="TextureItem" /> class.
    /// </summary>
    public TextureItem() {}
  
    /// <summary>
    /// Gets or Sets SizeInCm
    /// </summary>
    [DataMember(Name="sizeInCm", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "sizeInCm")]
    public SizeItem SizeInCm { get; set; }
    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class TextureItem {\n");
      sb.Append("  SizeInCm: ").Append(SizeInCm).Append("\n");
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

    public int RefCount
    {
      get { return refCount; }
      set { refCount = value; }
    }

    public int Reference()
    {
      RefCount++;
      return RefCount;
    }

    public int DeReference()
    {
      RefCount--;
      // A negative count is only logged, not clamped, so a following Reference brings it back
      // toward zero rather than to 1.
      if (RefCount < 0)
      {
        UnityEngine.Debug.LogWarning("TextureItem RefCount has gone negative! means more derefs than refs");
      }
      return RefCount;
    }

    public override void Cache(ServerObject.CacheLevel level, Action cachingComplete)
    {
      if (GetCacheLevel() == ServerObject.CacheLevel.None)
      {
        // The download starts only when CacheQueue.Add returns true; every queued callback runs
        // through CallAndClear once the image is cached.
        if (CacheQueue.Add(cachingComplete))
        {
          SendCacheMessage("DL Texture: " + GetSourceFileName());
          EnsureImageCached(() =>
          {
            CacheQueue.CallAndClear();
          });
        }
      }
      else
      {
        // Any level other than None means the image is already cached, so the callback runs at
        // once; the requested level is not consulted.
        cachingComplete.Invoke();
      }
    }

    /// <summary>
    /// Only two states exist here: Full when the image is cached, otherwise None.
    /// </summary>
    public override ServerObject.CacheLevel GetCacheLevel()
    {
      if (ImageIsCached())
      {
        return ServerObject.CacheLevel.Full;
      }
      return ServerObject.CacheLevel.None;
    }
  }
}
