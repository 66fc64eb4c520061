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
  /// TransformItem
  /// </summary>
  [DataContract]
  public class TransformItem : ModelObject {
    /// <summary>
    /// Initializes the <see cref="TransformItem" /> class.
    /// </summary>
    public TransformItem() {}
  
    /// <summary>
    /// Gets or Sets Position
    /// </summary>
    [DataMember(Name="position", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "position")]
    public Position3D Position { get; set; }

    /// <summary>
    /// Gets or Sets Rotation
    /// </summary>
    [DataMember(Name="rotation", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "rotation")]
    public Rotation Rotation { get; set; }

    /// <summary>
    /// Gets or Sets Scale
    /// </summary>
    [DataMember(Name="scale", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "scale")]
    public Scale Scale { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class TransformItem {\n");
      sb.Append("  Position: ").Append(Position).Append("\n");
      sb.Append("  Rotation: ").Append(Rotation).Append("\n");
      sb.Append("  Scale: ").Append(Scale).Append("\n");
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

    /// <summary>
    /// Writes local, not world, values. Position, Rotation and Scale must all be set before
    /// calling.
    /// </summary>
    public void ApplyToTransform(Transform transform)
    {
      transform.localPosition = Position.ToVector3();
      transform.localRotation = Rotation.ToQuaternion();
      transform.localScale = Scale.ToVector3();
    }

    public TransformItem Clone()
    {
      // Deep copy of all three parts, so editing the clone never changes this item; all three must
      // be non-null here.
      var newObj = new TransformItem();
      newObj.Position = new Position3D();
      newObj.Position.X = this.Position.X;
      newObj.Position.Y = this.Position.Y;
      newObj.Position.Z = this.Position.Z;
      newObj.Scale = new Scale();
      newObj.Scale.X = this.Scale.X;
      newObj.Scale.Y = this.Scale.Y;
      newObj.Scale.Z = this.Scale.Z;
      newObj.Rotation = new Rotation();
      newObj.Rotation.X = this.Rotation.X;
      newObj.Rotation.Y = this.Rotation.Y;
      newObj.Rotation.Z = this.Rotation.Z;
      // W is copied as well, so the quaternion is kept exactly rather than rebuilt from angles.
      newObj.Rotation.W = this.Rotation.W;
      return newObj;
    }

    public TransformItem Apply(Transform transform)
    {
      // Replaces the parts with new objects instead of writing into the old ones, so earlier
      // clones and shared references keep their values.
      this.Position = new Position3D().Apply(transform.localPosition);
      this.Rotation = new Rotation().Apply(transform.localRotation);
      this.Scale = new Scale().Apply(transform.localScale);
      // Returns this for chaining.
      return this;
    }
  }
}
