using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// ServerObject
  /// </summary>
  [DataContract]
  public class ServerObject : ModelObject {
    #region nested types
    public enum CacheLevel {
      None,
      Full
    }
    #endregion


    /// <summary>
    /// Initializes the <see cref="ServerObject" /> class.
    /// </summary>
    public ServerObject() {}
  
    /// <summary>
    /// Gets or Sets Id
    /// </summary>
    [DataMember(Name="id", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or Sets UpdatedAt
    /// </summary>
    [DataMember(Name="updatedAt", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "updatedAt")]
    public DateTime? UpdatedAt { get; set; }

    /// <summary>
    /// Gets or Sets DeletedAt
    /// </summary>
    [DataMember(Name="deletedAt", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "deletedAt")]
    public DateTime? DeletedAt { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ServerObject {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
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

    public static event Action<string> OnCacheMessage;

    private ActionCallbackQueue cacheQueue;

    protected ActionCallbackQueue CacheQueue
    {
      get
      {
        if (cacheQueue == null)
        {
          cacheQueue = new ActionCallbackQueue();
        }
        return cacheQueue;
      }
    }

    protected void SendCacheMessage(string message)
    {
      if (OnCacheMessage != null)
      {
        OnCacheMessage(message);
      }
    }

    // Brings the client side resources of the object to the disk; a plain object has none.
    public virtual void Cache(ServerObject.CacheLevel level, Action cachingComplete)
    {
      cachingComplete.Invoke();
    }

    public virtual ServerObject.CacheLevel GetCacheLevel()
    {
      return ServerObject.CacheLevel.Full;
    }

    // Removes the client side resources of the object; a plain object has none.
    public virtual void Delete()
    {
    }
  }
}
