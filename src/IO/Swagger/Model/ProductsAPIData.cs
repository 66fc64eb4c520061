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
  /// ProductsAPIData
  /// </summary>
  [DataContract]
  public class ProductsAPIData {

    /// <summary>
    /// Initializes the <see cref="ProductsAPIData" /> class.
    /// </summary>
    public ProductsAPIData() {}
  
    /// <summary>
    /// Gets or Sets Treatments
    /// </summary>
    [DataMember(Name="treatments", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "treatments")]
    public List<SurfaceTreatment> Treatments { get; set; }

    /// <summary>
    /// Gets or Sets RoomObjects
    /// </summary>
    [DataMember(Name="roomObjects", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "roomObjects")]
    public List<RoomObjectDefinition> RoomObjects { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ProductsAPIData {\n");
      sb.Append("  Treatments: ").Append(Treatments).Append("\n");
      sb.Append("  RoomObjects: ").Append(RoomObjects).Append("\n");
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
