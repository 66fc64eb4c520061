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
  /// RoomObjectItem
  /// </summary>
  [DataContract]
  public class RoomObjectItem : ServerObject {

    /// <summary>
    /// Initializes the <see cref="RoomObjectItem" /> class.
    /// </summary>
    public RoomObjectItem() {}
  
    /// <summary>
    /// Gets or Sets Transform
    /// </summary>
    [DataMember(Name="transform", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "transform")]
    public TransformItem Transform { get; set; }

    /// <summary>
    /// Gets or Sets RoomObjectSelection
    /// </summary>
    [DataMember(Name="roomObjectSelection", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "roomObjectSelection")]
    public RoomObjectSelection RoomObjectSelection { get; set; }

    /// <summary>
    /// Gets or Sets OptionalItemsVisible
    /// </summary>
    [DataMember(Name="optionalItemsVisible", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "optionalItemsVisible")]
    public bool? OptionalItemsVisible { get; set; }

    /// <summary>
    /// Gets or Sets Children
    /// </summary>
    [DataMember(Name="children", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "children")]
    public List<RoomObjectItem> Children { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RoomObjectItem {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Transform: ").Append(Transform).Append("\n");
      sb.Append("  RoomObjectSelection: ").Append(RoomObjectSelection).Append("\n");
      sb.Append("  OptionalItemsVisible: ").Append(OptionalItemsVisible).Append("\n");
      sb.Append("  Children: ").Append(Children).Append("\n");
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
