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
  /// PaintStrokeItem
  /// </summary>
  [DataContract]
  public class PaintStrokeItem : ModelObject {

    /// <summary>
    /// Initializes the <see cref="PaintStrokeItem" /> class.
    /// </summary>
    public PaintStrokeItem() {}
  
    /// <summary>
    /// Gets or Sets Points
    /// </summary>
    [DataMember(Name="points", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "points")]
    public List<PointItem> Points { get; set; }

    /// <summary>
    /// Gets or Sets StrokeType
    /// </summary>
    [DataMember(Name="strokeType", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "strokeType")]
    public PaintStroke.StrokeType StrokeType { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class PaintStrokeItem {\n");
      sb.Append("  Points: ").Append(Points).Append("\n");
      sb.Append("  StrokeType: ").Append(StrokeType).Append("\n");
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
