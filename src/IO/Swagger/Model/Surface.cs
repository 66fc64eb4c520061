using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// Surface
  /// </summary>
  [DataContract]
  public class Surface : ServerObject {

    /// <summary>
    /// Initializes the <see cref="Surface" /> class.
    /// </summary>
    public Surface() {}
  
    /// <summary>
    /// Gets or Sets Transform
    /// </summary>
    [DataMember(Name="transform", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "transform")]
    public TransformItem Transform { get; set; }

    /// <summary>
    /// Gets or Sets SurfaceTypeString
    /// </summary>
    [DataMember(Name="surfaceTypeString", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceTypeString")]
    public string SurfaceTypeString { get; set; }

    /// <summary>
    /// Gets or Sets SurfaceTreatmentApplication
    /// </summary>
    [DataMember(Name="surfaceTreatmentApplication", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceTreatmentApplication")]
    public SurfaceTreatmentApplication SurfaceTreatmentApplication { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class Surface {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Transform: ").Append(Transform).Append("\n");
      sb.Append("  SurfaceTypeString: ").Append(SurfaceTypeString).Append("\n");
      sb.Append("  SurfaceTreatmentApplication: ").Append(SurfaceTreatmentApplication).Append("\n");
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

    public string GetMaskTextureFilename()
    {
      return "Surface." + Id + ".mask.png";
    }

    // The id the flood fill mask is saved under, or null when there is none.
    public string GetSurfaceFillMaskCacheId()
    {
      return Id;
    }

    public void DeleteFloodFillCache()
    {
      if (GetSurfaceFillMaskCacheId() != null)
      {
        TextureExtensions.DeleteTexture(GetMaskTextureFilename());
      }
    }
  }
}
