/*
 * Models a product that is a placeable room object, with a list of geometry variations and a
 * texture. Product's caching and deletion also treat the texture and each variation as parts.
 * GetVariations gives every caller a non-null list, which SupportedCounterTypes maps to counter
 * types. The default selection is overridden so that it also picks a geometry.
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
  /// RoomObjectDefinition
  /// </summary>
  [DataContract]
  public class RoomObjectDefinition : Product {

    /// <summary>
    /// Initializes the <see cref="RoomObjectDefinition" /> class.
    /// </summary>
    public RoomObjectDefinition() {}
  
    /// <summary>
    /// Gets or Sets Variations
    /// </summary>
    [DataMember(Name="variations", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "variations")]
    public List<GeometryDefinition> Variations { get; set; }

    /// <summary>
    /// Gets or Sets Texture
    /// </summary>
    [DataMember(Name="texture", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "texture")]
    public TextureItem Texture { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RoomObjectDefinition {\n");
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
      sb.Append("  Texture: ").Append(Texture).Append("\n");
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

    public List<GeometryDefinition> GetVariations()
    {
      // A null Variations yields a new empty list each time, so adding to the result does not
      // change Variations.
      return Variations ?? new List<GeometryDefinition>();
    }

    // The counter shapes this definition has a geometry for.
    public List<CounterConstants.CounterType> SupportedCounterTypes()
    {
      // Maps each variation to its counter type, drops UNKNOWN and removes repeats; variations
      // giving X, UNKNOWN, X, Y produce X and Y.
      return GetVariations().Select(variation => variation.AsCounterType()).Where(type => type != CounterConstants.CounterType.UNKNOWN).Distinct().ToList();
    }

    public override ProductSelection DefaultProductSelection()
    {
      // Returned through the ProductSelection signature but built as a RoomObjectSelection, using
      // the first substance config id and the first geometry, each null when none exists.
      RoomObjectSelection selection = new RoomObjectSelection()
      {
        Product = this,
        SubstanceConfigId = HasSubstanceConfigs() ? SubstanceConfigIds[0] : null,
        GeometryDefinition = GetVariations().FirstOrDefault()
      };
      // Each call gets a fresh GUID, as in the base class.
      selection.Id = selection.GenerateId();
      return selection;
    }
  }
}
