using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// RoomPhoto
  /// </summary>
  [DataContract]
  public class RoomPhoto : ServerObject {

    /// <summary>
    /// Initializes the <see cref="RoomPhoto" /> class.
    /// </summary>
    public RoomPhoto() {}
  
    /// <summary>
    /// Gets or Sets Image
    /// </summary>
    [DataMember(Name="image", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "image")]
    public ImageItem Image { get; set; }

    /// <summary>
    /// Gets or Sets CameraTransform
    /// </summary>
    [DataMember(Name="cameraTransform", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "cameraTransform")]
    public TransformItem CameraTransform { get; set; }

    /// <summary>
    /// Gets or Sets CapturedFov
    /// </summary>
    [DataMember(Name="capturedFov", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "capturedFov")]
    public float? CapturedFov { get; set; }

    /// <summary>
    /// Gets or Sets Timestamp
    /// </summary>
    [DataMember(Name="timestamp", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "timestamp")]
    public DateTime? Timestamp { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RoomPhoto {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Image: ").Append(Image).Append("\n");
      sb.Append("  CameraTransform: ").Append(CameraTransform).Append("\n");
      sb.Append("  CapturedFov: ").Append(CapturedFov).Append("\n");
      sb.Append("  Timestamp: ").Append(Timestamp).Append("\n");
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

    // A copy with new ids and its own copies of the image files.
    public void Clone(Action<RoomPhoto, bool> onCloned)
    {
      RoomPhoto copy = (RoomPhoto)MemberwiseClone();
      copy.Id = ModelExtensions.NewGuid();
      copy.CameraTransform = CameraTransform != null ? CameraTransform.Clone() : null;
      copy.Image = Image != null ? Image.CloneWithFiles() : null;
      onCloned(copy, copy.Image != null && copy.Image.ImageTextureFileExists());
    }
  }
}
