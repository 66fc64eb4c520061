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
  /// DesignInspirationsAPIData
  /// </summary>
  [DataContract]
  public class DesignInspirationsAPIData {

    /// <summary>
    /// Initializes the <see cref="DesignInspirationsAPIData" /> class.
    /// </summary>
    public DesignInspirationsAPIData() {}
  
    /// <summary>
    /// Gets or Sets Inspirations
    /// </summary>
    [DataMember(Name="inspirations", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "inspirations")]
    public List<DesignInspiration> Inspirations { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class DesignInspirationsAPIData {\n");
      sb.Append("  Inspirations: ").Append(Inspirations).Append("\n");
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
