using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// ProductDetailDefinition
  /// </summary>
  [DataContract]
  public class ProductDetailDefinition : ModelObject {

    /// <summary>
    /// Initializes the <see cref="ProductDetailDefinition" /> class.
    /// </summary>
    public ProductDetailDefinition() {}
  
    /// <summary>
    /// Gets or Sets Order
    /// </summary>
    [DataMember(Name="order", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "order")]
    public int? Order { get; set; }

    /// <summary>
    /// Gets or Sets DetailWidth
    /// </summary>
    [DataMember(Name="detailWidth", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "detailWidth")]
    public float? DetailWidth { get; set; }

    /// <summary>
    /// Gets or Sets DetailLabel
    /// </summary>
    [DataMember(Name="detailLabel", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "detailLabel")]
    public string DetailLabel { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ProductDetailDefinition {\n");
      sb.Append("  Order: ").Append(Order).Append("\n");
      sb.Append("  DetailWidth: ").Append(DetailWidth).Append("\n");
      sb.Append("  DetailLabel: ").Append(DetailLabel).Append("\n");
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
