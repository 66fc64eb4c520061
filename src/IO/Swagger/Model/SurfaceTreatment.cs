/*
 * Extends Product with the tiling settings of a surface treatment: its variations, tile pattern
 * ids, fixed width and length flags, random size ranges and flipping flag, all serialized through
 * DataContract and Json.NET attributes. ToString and ToJson dump the object, inherited Product
 * fields included. DefaultProductSelection turns the treatment into a ready-made
 * SurfaceTreatmentApplication by taking the first entry of each of its lists, so callers such as
 * the material tray can offer a product without the user having chosen a variation or pattern.
 */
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
  /// SurfaceTreatment
  /// </summary>
  [DataContract]
  public class SurfaceTreatment : Product {

    /// <summary>
    /// Initializes the <see cref="SurfaceTreatment" /> class.
    /// </summary>
    public SurfaceTreatment() {}
  
    /// <summary>
    /// Gets or Sets Variations
    /// </summary>
    [DataMember(Name="variations", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "variations")]
    public List<SurfaceTreatmentVariation> Variations { get; set; }

    /// <summary>
    /// Gets or Sets TilePatternIds
    /// </summary>
    [DataMember(Name="tilePatternIds", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "tilePatternIds")]
    public List<string> TilePatternIds { get; set; }

    /// <summary>
    /// Gets or Sets FixedWidth
    /// </summary>
    [DataMember(Name="fixedWidth", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "fixedWidth")]
    public bool? FixedWidth { get; set; }

    /// <summary>
    /// Gets or Sets FixedLength
    /// </summary>
    [DataMember(Name="fixedLength", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "fixedLength")]
    public bool? FixedLength { get; set; }

    /// <summary>
    /// Gets or Sets RandomWidthPercentRange
    /// </summary>
    [DataMember(Name="randomWidthPercentRange", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "randomWidthPercentRange")]
    public RangeItem RandomWidthPercentRange { get; set; }

    /// <summary>
    /// Gets or Sets RandomLengthPercentRange
    /// </summary>
    [DataMember(Name="randomLengthPercentRange", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "randomLengthPercentRange")]
    public RangeItem RandomLengthPercentRange { get; set; }

    /// <summary>
    /// Gets or Sets AllowFlipping
    /// </summary>
    [DataMember(Name="allowFlipping", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "allowFlipping")]
    public bool? AllowFlipping { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      // Inherited Product fields are written first, then this class's own. A null field appends
      // nothing, so it shows as an empty value, and list fields print through List's own ToString,
      // which gives the type name rather than the items.
      var sb = new StringBuilder();
      sb.Append("partial class SurfaceTreatment {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  FriendlyName: ").Append(FriendlyName).Append("\n");
      sb.Append("  Description: ").Append(Description).Append("\n");
      sb.Append("  Category: ").Append(Category).Append("\n");
      sb.Append("  Color: ").Append(Color).Append("\n");
      sb.Append("  Suitability: ").Append(Suitability).Append("\n");
      sb.Append("  PurchaseUrl: ").Append(PurchaseUrl).Append("\n");
      sb.Append("  RequestInfo: ").Append(RequestInfo).Append("\n");
      sb.Append("  BrandId: ").Append(BrandId).Append("\n");
      sb.Append("  CollectionId: ").Append(CollectionId).Append("\n");
      sb.Append("  HeroImage: ").Append(HeroImage).Append("\n");
      sb.Append("  SubstanceConfigIds: ").Append(SubstanceConfigIds).Append("\n");
      sb.Append("  SurfaceConstraint: ").Append(SurfaceConstraint).Append("\n");
      sb.Append("  Variations: ").Append(Variations).Append("\n");
      sb.Append("  TilePatternIds: ").Append(TilePatternIds).Append("\n");
      // Nullable flags print as "True" or "False" when set and as nothing when null.
      sb.Append("  FixedWidth: ").Append(FixedWidth).Append("\n");
      sb.Append("  FixedLength: ").Append(FixedLength).Append("\n");
      sb.Append("  RandomWidthPercentRange: ").Append(RandomWidthPercentRange).Append("\n");
      sb.Append("  RandomLengthPercentRange: ").Append(RandomLengthPercentRange).Append("\n");
      sb.Append("  AllowFlipping: ").Append(AllowFlipping).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }

    /// <summary>
    /// Gets the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson() {
      // The object is serialized by its runtime type, so the inherited Product properties appear
      // in the JSON along with the ones declared here.
      return JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    /// <summary>
    /// Builds the selection used when the product is picked without any further choice: every
    /// option falls back to the first entry of its list, or to null when the list is null or empty.
    /// </summary>
    public override ProductSelection DefaultProductSelection()
    {
      // Example: SubstanceConfigIds ["a", "b"], an empty Variations list and null TilePatternIds
      // give SubstanceConfigId "a", a null variation, a null TilePatternId and a rotation of 0.
      // Index 0 of SubstanceConfigIds is read only when HasSubstanceConfigs returns true.
      SurfaceTreatmentApplication application = new SurfaceTreatmentApplication()
      {
        Product = this,
        SubstanceConfigId = HasSubstanceConfigs() ? SubstanceConfigIds[0] : null,
        SurfaceTreatmentVariation = Variations != null && Variations.Count > 0 ? Variations[0] : null,
        TilePatternId = TilePatternIds != null && TilePatternIds.Count > 0 ? TilePatternIds[0] : null,
        TileRotation = 0f
      };
      // The id is generated only after the initializer has filled in the product, config,
      // variation and pattern, so GenerateId is called on the finished application.
      application.Id = application.GenerateId();
      // The result is typed as ProductSelection, and callers tell it apart from room object
      // selections with an "is SurfaceTreatmentApplication" check.
      return application;
    }
  }
}
