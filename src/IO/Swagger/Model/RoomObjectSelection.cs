using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// RoomObjectSelection
  /// </summary>
  [DataContract]
  public class RoomObjectSelection : ProductSelection {

    /// <summary>
    /// Initializes the <see cref="RoomObjectSelection" /> class.
    /// </summary>
    public RoomObjectSelection() {}
  
    /// <summary>
    /// Gets or Sets GeometryDefinition
    /// </summary>
    [DataMember(Name="geometryDefinition", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "geometryDefinition")]
    public GeometryDefinition GeometryDefinition { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RoomObjectSelection {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Product: ").Append(Product).Append("\n");
      sb.Append("  SubstanceConfigId: ").Append(SubstanceConfigId).Append("\n");
      sb.Append("  GeometryDefinition: ").Append(GeometryDefinition).Append("\n");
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

    public RoomObjectDefinition RoomObjectDefinition()
    {
      return Product as RoomObjectDefinition;
    }
  }
}
