using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// Brand
  /// </summary>
  [DataContract]
  public class Brand : ServerObject {

    /// <summary>
    /// Initializes the <see cref="Brand" /> class.
    /// </summary>
    public Brand() {}
  
    /// <summary>
    /// Gets or Sets FriendlyName
    /// </summary>
    [DataMember(Name="friendlyName", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "friendlyName")]
    public string FriendlyName { get; set; }

    /// <summary>
    /// Gets or Sets ManufacturerId
    /// </summary>
    [DataMember(Name="manufacturerId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "manufacturerId")]
    public string ManufacturerId { get; set; }

    /// <summary>
    /// Gets or Sets Logo
    /// </summary>
    [DataMember(Name="logo", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "logo")]
    public ImageItem Logo { get; set; }

    /// <summary>
    /// Gets or Sets Video
    /// </summary>
    [DataMember(Name="video", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "video")]
    public VideoItem Video { get; set; }

    /// <summary>
    /// Gets or Sets IsVisible
    /// </summary>
    [DataMember(Name="isVisible", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "isVisible")]
    public bool? IsVisible { get; set; }

    /// <summary>
    /// Gets or Sets FilterCode
    /// </summary>
    [DataMember(Name="filterCode", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "filterCode")]
    public string FilterCode { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class Brand {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  FriendlyName: ").Append(FriendlyName).Append("\n");
      sb.Append("  ManufacturerId: ").Append(ManufacturerId).Append("\n");
      sb.Append("  Logo: ").Append(Logo).Append("\n");
      sb.Append("  Video: ").Append(Video).Append("\n");
      sb.Append("  IsVisible: ").Append(IsVisible).Append("\n");
      sb.Append("  FilterCode: ").Append(FilterCode).Append("\n");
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

    public override void Delete()
    {
      if (Logo != null)
      {
        Logo.Delete();
      }
    }
  }
}
