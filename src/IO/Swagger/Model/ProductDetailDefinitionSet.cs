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
  /// ProductDetailDefinitionSet
  /// </summary>
  [DataContract]
  public class ProductDetailDefinitionSet : ServerObject {

    /// <summary>
    /// Initializes the <see cref="ProductDetailDefinitionSet" /> class.
    /// </summary>
    public ProductDetailDefinitionSet() {}
  
    /// <summary>
    /// Gets or Sets Category
    /// </summary>
    [DataMember(Name="category", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "category")]
    public string Category { get; set; }

    /// <summary>
    /// Gets or Sets DetailDefinitions
    /// </summary>
    [DataMember(Name="detailDefinitions", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "detailDefinitions")]
    public List<ProductDetailDefinition> DetailDefinitions { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ProductDetailDefinitionSet {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Category: ").Append(Category).Append("\n");
      sb.Append("  DetailDefinitions: ").Append(DetailDefinitions).Append("\n");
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
