using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// SubstanceConfig
  /// </summary>
  [DataContract]
  public class SubstanceConfig : ServerObject {

    /// <summary>
    /// Initializes the <see cref="SubstanceConfig" /> class.
    /// </summary>
    public SubstanceConfig() {}
  
    /// <summary>
    /// Gets or Sets FriendlyName
    /// </summary>
    [DataMember(Name="friendlyName", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "friendlyName")]
    public string FriendlyName { get; set; }

    /// <summary>
    /// Gets or Sets UserFriendlyName
    /// </summary>
    [DataMember(Name="userFriendlyName", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "userFriendlyName")]
    public string UserFriendlyName { get; set; }

    /// <summary>
    /// Gets or Sets Metallic
    /// </summary>
    [DataMember(Name="metallic", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "metallic")]
    public float? Metallic { get; set; }

    /// <summary>
    /// Gets or Sets Glossiness
    /// </summary>
    [DataMember(Name="glossiness", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "glossiness")]
    public float? Glossiness { get; set; }

    /// <summary>
    /// Gets or Sets HeightMapStrength
    /// </summary>
    [DataMember(Name="heightMapStrength", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "heightMapStrength")]
    public float? HeightMapStrength { get; set; }

    /// <summary>
    /// Gets or Sets RoughnessMapStrength
    /// </summary>
    [DataMember(Name="roughnessMapStrength", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "roughnessMapStrength")]
    public float? RoughnessMapStrength { get; set; }

    /// <summary>
    /// Gets or Sets NormalMapStrength
    /// </summary>
    [DataMember(Name="normalMapStrength", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "normalMapStrength")]
    public float? NormalMapStrength { get; set; }

    /// <summary>
    /// Gets or Sets MetallicMapStrength
    /// </summary>
    [DataMember(Name="metallicMapStrength", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "metallicMapStrength")]
    public float? MetallicMapStrength { get; set; }

    /// <summary>
    /// Gets or Sets SeamDepth
    /// </summary>
    [DataMember(Name="seamDepth", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "seamDepth")]
    public float? SeamDepth { get; set; }

    /// <summary>
    /// Gets or Sets UseNoiseForMaps
    /// </summary>
    [DataMember(Name="useNoiseForMaps", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "useNoiseForMaps")]
    public bool? UseNoiseForMaps { get; set; }

    /// <summary>
    /// Gets or Sets IconBitmap
    /// </summary>
    [DataMember(Name="iconBitmap", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "iconBitmap")]
    public ImageItem IconBitmap { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class SubstanceConfig {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  FriendlyName: ").Append(FriendlyName).Append("\n");
      sb.Append("  UserFriendlyName: ").Append(UserFriendlyName).Append("\n");
      sb.Append("  Metallic: ").Append(Metallic).Append("\n");
      sb.Append("  Glossiness: ").Append(Glossiness).Append("\n");
      sb.Append("  HeightMapStrength: ").Append(HeightMapStrength).Append("\n");
      sb.Append("  RoughnessMapStrength: ").Append(RoughnessMapStrength).Append("\n");
      sb.Append("  NormalMapStrength: ").Append(NormalMapStrength).Append("\n");
      sb.Append("  MetallicMapStrength: ").Append(MetallicMapStrength).Append("\n");
      sb.Append("  SeamDepth: ").Append(SeamDepth).Append("\n");
      sb.Append("  UseNoiseForMaps: ").Append(UseNoiseForMaps).Append("\n");
      sb.Append("  IconBitmap: ").Append(IconBitmap).Append("\n");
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
      if (IconBitmap != null)
      {
        IconBitmap.Delete();
      }
    }
  }
}
