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
  public class CollectionsAPIResult : APIResult {

    /// <summary>
    /// Initializes the <see cref="CollectionsAPIResult" /> class.
    /// </summary>
    public CollectionsAPIResult() {}
  
    /// <summary>
    /// Gets or Sets Collections
    /// </summary>
    [DataMember(Name="collections", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "collections")]
    public List<Collection> Collections { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class CollectionsAPIResult {\n");
      sb.Append("  Error: ").Append(Error).Append("\n");
      sb.Append("  Collections: ").Append(Collections).Append("\n");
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
