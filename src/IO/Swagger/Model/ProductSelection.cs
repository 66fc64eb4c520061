using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// ProductSelection
  /// </summary>
  [DataContract]
  public class ProductSelection : ServerObject {

    /// <summary>
    /// Initializes the <see cref="ProductSelection" /> class.
    /// </summary>
    public ProductSelection() {}
  
    /// <summary>
    /// Gets or Sets Product
    /// </summary>
    [DataMember(Name="product", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "product")]
    public Product Product { get; set; }

    /// <summary>
    /// Gets or Sets SubstanceConfigId
    /// </summary>
    [DataMember(Name="substanceConfigId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "substanceConfigId")]
    public string SubstanceConfigId { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ProductSelection {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Product: ").Append(Product).Append("\n");
      sb.Append("  SubstanceConfigId: ").Append(SubstanceConfigId).Append("\n");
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

    public SubstanceConfig SubstanceConfig()
    {
      return Singleton<GenieDataLibrary>.Instance.GetSubstanceConfig(SubstanceConfigId);
    }

    // The key of the material made for this selection.
    public virtual string GetSubstanceMaterialId()
    {
      return Product.Id + "|" + SubstanceConfigId;
    }

    // This selection, or the other one when it is a selection of the same product.
    public ProductSelection InheritCommonProperties(ProductSelection other)
    {
      if (other == null || other.GetType() != GetType() || other.Product == null || Product == null || other.Product.Id != Product.Id)
      {
        return this;
      }
      return other;
    }

    public ProductSelection ShallowCopy()
    {
      return (ProductSelection)MemberwiseClone();
    }

    public string GenerateId()
    {
      return ModelExtensions.NewGuid();
    }
  }
}
