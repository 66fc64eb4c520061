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
  /// SurfaceConstraint
  /// </summary>
  [DataContract]
  public class SurfaceConstraint : ModelObject {

    /// <summary>
    /// Initializes the <see cref="SurfaceConstraint" /> class.
    /// </summary>
    public SurfaceConstraint() {}
  
    /// <summary>
    /// Gets or Sets SurfaceAffiliations
    /// </summary>
    [DataMember(Name="surfaceAffiliations", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceAffiliations")]
    public List<string> SurfaceAffiliations { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class SurfaceConstraint {\n");
      sb.Append("  SurfaceAffiliations: ").Append(SurfaceAffiliations).Append("\n");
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
