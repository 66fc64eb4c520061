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
  /// CompositeCounterItem
  /// </summary>
  [DataContract]
  public class CompositeCounterItem : CounterItem {

    /// <summary>
    /// Initializes the <see cref="CompositeCounterItem" /> class.
    /// </summary>
    public CompositeCounterItem() {}
  
    /// <summary>
    /// Gets or Sets CompositeType
    /// </summary>
    [DataMember(Name="compositeType", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "compositeType")]
    public string CompositeType { get; set; }

    /// <summary>
    /// Gets or Sets SubCounters
    /// </summary>
    [DataMember(Name="subCounters", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "subCounters")]
    public List<CounterItem> SubCounters { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class CompositeCounterItem {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Transform: ").Append(Transform).Append("\n");
      sb.Append("  SurfaceTypeString: ").Append(SurfaceTypeString).Append("\n");
      sb.Append("  SurfaceTreatmentApplication: ").Append(SurfaceTreatmentApplication).Append("\n");
      sb.Append("  ShowCounterBase: ").Append(ShowCounterBase).Append("\n");
      sb.Append("  CompositeType: ").Append(CompositeType).Append("\n");
      sb.Append("  SubCounters: ").Append(SubCounters).Append("\n");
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
