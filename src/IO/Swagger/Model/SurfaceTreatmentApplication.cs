/*
 * Records how a surface treatment product is applied: the chosen variation, pattern texture, tile
 * rotation, tile pattern id and seam colour, plus an obsolete SurfaceTreatment field that Product
 * replaces. GetTilePatternId falls back to the product's first tile pattern.
 * GetGeneratedPatternTextureId builds its id from the product, variation and tile pattern, and
 * GetSubstanceMaterialId appends that id to the base material id. AsRoomObjectSelectionV3API turns
 * a counter stored as a surface treatment into a RoomObjectSelection, and UnloadPattern frees the
 * pattern image.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// SurfaceTreatmentApplication
  /// </summary>
  [DataContract]
  public class SurfaceTreatmentApplication : ProductSelection {

    /// <summary>
    /// Initializes the <see cref="SurfaceTreatmentApplication" /> class.
    /// </summary>
    public SurfaceTreatmentApplication() {}
  
    /// <summary>
    /// Gets or Sets SurfaceTreatmentVariation
    /// </summary>
    [DataMember(Name="surfaceTreatmentVariation", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceTreatmentVariation")]
    public SurfaceTreatmentVariation SurfaceTreatmentVariation { get; set; }

    /// <summary>
    /// Gets or Sets Pattern
    /// </summary>
    [DataMember(Name="pattern", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "pattern")]
    public TextureItem Pattern { get; set; }

    /// <summary>
    /// Gets or Sets TileRotation
    /// </summary>
    [DataMember(Name="tileRotation", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "tileRotation")]
    public float? TileRotation { get; set; }

    /// <summary>
    /// Gets or Sets TilePatternId
    /// </summary>
    [DataMember(Name="tilePatternId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "tilePatternId")]
    public string TilePatternId { get; set; }

    /// <summary>
    /// Gets or Sets SeamColor
    /// </summary>
    [DataMember(Name="seamColor", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "seamColor")]
    public ColorItem SeamColor { get; set; }

    /// <summary>
    /// Gets or Sets SurfaceTreatment
    /// </summary>
    [Obsolete("Use Product")]
    [DataMember(Name="surfaceTreatment", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceTreatment")]
    public SurfaceTreatment SurfaceTreatment { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      // The obsolete SurfaceTreatment property is not listed. Product prints through its own
      // ToString, so a SurfaceTreatment product nests its full multi-line dump here.
      var sb = new StringBuilder();
      sb.Append("partial class SurfaceTreatmentApplication {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Product: ").Append(Product).Append("\n");
      sb.Append("  SubstanceConfigId: ").Append(SubstanceConfigId).Append("\n");
      sb.Append("  SurfaceTreatmentVariation: ").Append(SurfaceTreatmentVariation).Append("\n");
      sb.Append("  Pattern: ").Append(Pattern).Append("\n");
      sb.Append("  TileRotation: ").Append(TileRotation).Append("\n");
      sb.Append("  TilePatternId: ").Append(TilePatternId).Append("\n");
      sb.Append("  SeamColor: ").Append(SeamColor).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }

    /// <summary>
    /// Gets the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson() {
      // The obsolete surfaceTreatment property is still a serialized member, so it is written
      // whenever it is set.
      return JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    public Color SeamColorRGB()
    {
      // White is the seam colour whenever no SeamColor has been chosen.
      return SeamColor != null ? SeamColor.ToColor() : Color.white;
    }

    public string GetTilePatternId()
    {
      // An explicit tile pattern id wins; an empty string counts as unset.
      if (!string.IsNullOrEmpty(TilePatternId))
      {
        return TilePatternId;
      }
      // Fallback: the product's first tile pattern id. The result is null when the product is not
      // a SurfaceTreatment or has no tile patterns.
      SurfaceTreatment treatment = ProductAsSurfaceTreatment();
      if (treatment != null && treatment.TilePatternIds != null && treatment.TilePatternIds.Count > 0)
      {
        return treatment.TilePatternIds[0];
      }
      return null;
    }

    // The id of the generated pattern texture, which depends on the variation and the tile pattern.
    public string GetGeneratedPatternTextureId()
    {
      // Product must be set, since its Id is read directly. Example: product "p1", variation "v2"
      // and tile pattern "t3" give "Pattern-p1-v2-t3"; with no variation and no tile pattern the
      // result is "Pattern-p1--", because a null string concatenates as empty.
      return "Pattern-" + Product.Id + "-" + (SurfaceTreatmentVariation != null ? SurfaceTreatmentVariation.Id : string.Empty) + "-" + GetTilePatternId();
    }

    public override string GetSubstanceMaterialId()
    {
      // Because the pattern id is part of the material id, two applications with the same base id
      // but a different variation or tile pattern get different material ids.
      return base.GetSubstanceMaterialId() + "|" + GetGeneratedPatternTextureId();
    }

    public SurfaceTreatment ProductAsSurfaceTreatment()
    {
      // Null when Product is null or is a different product type.
      return Product as SurfaceTreatment;
    }

    // Converts an old (v2) counter, stored as a surface treatment, to a room object selection.
    public RoomObjectSelection AsRoomObjectSelectionV3API()
    {
      // The obsolete field is used only when Product is null, so data that sets only
      // surfaceTreatment still converts. At least one of the two must be set, because product.Id
      // is read below.
      Product product = Product ?? SurfaceTreatment;
      // A product that already is a RoomObjectDefinition is used as it stands, and no copy is
      // made.
      RoomObjectDefinition definition = product as RoomObjectDefinition;
      if (definition == null)
      {
        // Otherwise a counter definition is built from the product's shared fields, with DeletedAt
        // not carried over. The lists are assigned by reference and not copied. The texture comes
        // from the chosen variation, and the geometry variations come from the library's default
        // counter geometries.
        definition = new RoomObjectDefinition()
        {
          Id = product.Id,
          UpdatedAt = product.UpdatedAt,
          FriendlyName = product.FriendlyName,
          Description = product.Description,
          Category = ProductCategory.COUNTER,
          Color = product.Color,
          Suitability = product.Suitability,
          PurchaseUrl = product.PurchaseUrl,
          RequestInfo = product.RequestInfo,
          BrandId = product.BrandId,
          CollectionId = product.CollectionId,
          HeroImage = product.HeroImage,
          SubstanceConfigIds = product.SubstanceConfigIds,
          SurfaceConstraint = product.SurfaceConstraint,
          Texture = SurfaceTreatmentVariation != null ? SurfaceTreatmentVariation.SourceTexture : null,
          Variations = Singleton<GenieDataLibrary>.Instance.DefaultCounterGeometryDefinitions
        };
      }
      // The new selection keeps this application's Id and substance config. Its geometry is the
      // definition's first variation, or null when it has none.
      return new RoomObjectSelection()
      {
        Id = Id,
        Product = definition,
        SubstanceConfigId = SubstanceConfigId,
        GeometryDefinition = definition.GetVariations().FirstOrDefault()
      };
    }

    public void UnloadPattern()
    {
      // Only the pattern image is released. A null Pattern is skipped, and the variation's source
      // texture is left alone.
      if (Pattern != null)
      {
        Pattern.UnloadImage();
      }
    }
  }
}
