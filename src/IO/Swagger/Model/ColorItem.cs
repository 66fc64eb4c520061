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
  /// ColorItem
  /// </summary>
  [DataContract]
  public class ColorItem : ModelObject {

    /// <summary>
    /// Initializes the <see cref="ColorItem" /> class.
    /// </summary>
    public ColorItem() {}
  
    /// <summary>
    /// Gets or Sets R
    /// </summary>
    [DataMember(Name="r", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "r")]
    public float? R { get; set; }

    /// <summary>
    /// Gets or Sets G
    /// </summary>
    [DataMember(Name="g", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "g")]
    public float? G { get; set; }

    /// <summary>
    /// Gets or Sets B
    /// </summary>
    [DataMember(Name="b", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "b")]
    public float? B { get; set; }

    /// <summary>
    /// Gets or Sets A
    /// </summary>
    [DataMember(Name="a", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "a")]
    public float? A { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class ColorItem {\n");
      sb.Append("  R: ").Append(R).Append("\n");
      sb.Append("  G: ").Append(G).Append("\n");
      sb.Append("  B: ").Append(B).Append("\n");
      sb.Append("  A: ").Append(A).Append("\n");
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

    public ColorItem Apply(Color color)
    {
      R = color.r;
      G = color.g;
      B = color.b;
      A = color.a;
      return this;
    }

    public Color ToColor()
    {
      return new Color(R ?? 1f, G ?? 1f, B ?? 1f, A ?? 1f);
    }
  }
}
