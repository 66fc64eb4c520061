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
  /// Wrapper to the API results to be able to deserialize base class and common data
  /// </summary>
  [DataContract]
  public class DesignInspirationsListAPIResult : APIResult {

    /// <summary>
    /// Initializes the <see cref="DesignInspirationsListAPIResult" /> class.
    /// </summary>
    public DesignInspirationsListAPIResult() {}
  
    /// <summary>
    /// Gets or Sets Entities
    /// </summary>
    [DataMember(Name="entities", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "entities")]
    public List<DesignInspiration> Entities { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class DesignInspirationsListAPIResult {\n");
      sb.Append("  Error: ").Append(Error).Append("\n");
      sb.Append("  Entities: ").Append(Entities).Append("\n");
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
