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
  /// SurfaceTreatmentsAPIData
  /// </summary>
  [DataContract]
  public class SurfaceTreatmentsAPIData {

    /// <summary>
    /// Initializes the <see cref="SurfaceTreatmentsAPIData" /> class.
    /// </summary>
    public SurfaceTreatmentsAPIData() {}
  
    /// <summary>
    /// Gets or Sets Treatments
    /// </summary>
    [DataMember(Name="treatments", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "treatments")]
    public List<SurfaceTreatment> Treatments { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class SurfaceTreatmentsAPIData {\n");
      sb.Append("  Treatments: ").Append(Treatments).Append("\n");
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
