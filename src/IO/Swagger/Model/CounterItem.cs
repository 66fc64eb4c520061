using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// CounterItem
  /// </summary>
  [DataContract]
  public class CounterItem : Surface {

    /// <summary>
    /// Initializes the <see cref="CounterItem" /> class.
    /// </summary>
    public CounterItem() {}
  
    /// <summary>
    /// Gets or Sets ShowCounterBase
    /// </summary>
    [DataMember(Name="showCounterBase", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "showCounterBase")]
    public bool? ShowCounterBase { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class CounterItem {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Transform: ").Append(Transform).Append("\n");
      sb.Append("  SurfaceTypeString: ").Append(SurfaceTypeString).Append("\n");
      sb.Append("  SurfaceTreatmentApplication: ").Append(SurfaceTreatmentApplication).Append("\n");
      sb.Append("  ShowCounterBase: ").Append(ShowCounterBase).Append("\n");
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
