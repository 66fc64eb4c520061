using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// RangeItem
  /// </summary>
  [DataContract]
  public class RangeItem : ModelObject {

    /// <summary>
    /// Initializes the <see cref="RangeItem" /> class.
    /// </summary>
    public RangeItem() {}
  
    /// <summary>
    /// Gets or Sets Low
    /// </summary>
    [DataMember(Name="low", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "low")]
    public float? Low { get; set; }

    /// <summary>
    /// Gets or Sets High
    /// </summary>
    [DataMember(Name="high", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "high")]
    public float? High { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RangeItem {\n");
      sb.Append("  Low: ").Append(Low).Append("\n");
      sb.Append("  High: ").Append(High).Append("\n");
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
