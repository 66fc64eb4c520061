using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// Rotation
  /// </summary>
  [DataContract]
  public class Rotation : ModelObject {

    /// <summary>
    /// Initializes the <see cref="Rotation" /> class.
    /// </summary>
    public Rotation() {}
  
    /// <summary>
    /// Gets or Sets X
    /// </summary>
    [DataMember(Name="x", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "x")]
    public float? X { get; set; }

    /// <summary>
    /// Gets or Sets Y
    /// </summary>
    [DataMember(Name="y", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "y")]
    public float? Y { get; set; }

    /// <summary>
    /// Gets or Sets Z
    /// </summary>
    [DataMember(Name="z", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "z")]
    public float? Z { get; set; }

    /// <summary>
    /// Gets or Sets W
    /// </summary>
    [DataMember(Name="w", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "w")]
    public float? W { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class Rotation {\n");
      sb.Append("  X: ").Append(X).Append("\n");
      sb.Append("  Y: ").Append(Y).Append("\n");
      sb.Append("  Z: ").Append(Z).Append("\n");
      sb.Append("  W: ").Append(W).Append("\n");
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

    public Rotation Apply(Quaternion rotation)
    {
      X = rotation.x;
      Y = rotation.y;
      Z = rotation.z;
      W = rotation.w;
      return this;
    }

    public Quaternion ToQuaternion()
    {
      return new Quaternion(X ?? 0f, Y ?? 0f, Z ?? 0f, W ?? 1f);
    }
  }
}
