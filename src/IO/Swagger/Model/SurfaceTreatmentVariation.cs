using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// SurfaceTreatmentVariation
  /// </summary>
  [DataContract]
  public class SurfaceTreatmentVariation : ServerObject {

    /// <summary>
    /// Initializes the <see cref="SurfaceTreatmentVariation" /> class.
    /// </summary>
    public SurfaceTreatmentVariation() {}
  
    /// <summary>
    /// Gets or Sets SurfaceTreatmentId
    /// </summary>
    [DataMember(Name="surfaceTreatmentId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceTreatmentId")]
    public string SurfaceTreatmentId { get; set; }

    /// <summary>
    /// Gets or Sets SourceTexture
    /// </summary>
    [DataMember(Name="sourceTexture", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "sourceTexture")]
    public TextureItem SourceTexture { get; set; }

    /// <summary>
    /// Gets or Sets PieceSizeInCm
    /// </summary>
    [DataMember(Name="pieceSizeInCm", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "pieceSizeInCm")]
    public SizeItem PieceSizeInCm { get; set; }

    /// <summary>
    /// Gets or Sets CategoryDetails
    /// </summary>
    [DataMember(Name="categoryDetails", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "categoryDetails")]
    public List<ProductVariationEntry> CategoryDetails { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class SurfaceTreatmentVariation {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  SurfaceTreatmentId: ").Append(SurfaceTreatmentId).Append("\n");
      sb.Append("  SourceTexture: ").Append(SourceTexture).Append("\n");
      sb.Append("  PieceSizeInCm: ").Append(PieceSizeInCm).Append("\n");
      sb.Append("  CategoryDetails: ").Append(CategoryDetails).Append("\n");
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
  }
}
