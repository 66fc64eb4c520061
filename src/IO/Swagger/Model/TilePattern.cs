using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace IO.Swagger.Model {
  /// <summary>
  /// TilePattern
  /// </summary>
  [DataContract]
  public class TilePattern : ServerObject {
    #region nested types
    /// <summary>
    /// MinStyleLimit (0) and MaxStyleLimit (5) are bounds, not real styles; the usable styles are 1
    /// to 4.
    /// </summary>
    public enum TileLayoutStyle {
      MinStyleLimit,
      Grid,
      HOffset,
      VOffset,
      HOffsetRandom,
      MaxStyleLimit,
    }
    /// <summary>
    /// Numbered from 1; Darker is the fallback for a null or unrecognised seam color string.
    /// </summary>
    public enum TileSeamColorType {
      Average = 1,
      Lighter = 2, 
      Darker = 3
    }
    #endregion


    /// <summary>
    /// Initializes the <see cref="TilePattern" /> class.
    /// </summary>
    public TilePattern() {}
  
    /// <summary>
    /// Gets or Sets LayoutStyle
    /// </summary>
    [DataMember(Name="layoutStyle", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "layoutStyle")]
    public double? LayoutStyle { get; set; }

    /// <summary>
    /// Gets or Sets SeamWidthInCm
    /// </summary>
    [DataMember(Name="seamWidthInCm", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "seamWidthInCm")]
    public float? SeamWidthInCm { get; set; }

    /// <summary>
    /// Gets or Sets AllowFlipX
    /// </summary>
    [DataMember(Name="allowFlipX", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "allowFlipX")]
    public bool? AllowFlipX { get; set; }

    /// <summary>
    /// Gets or Sets AllowFlipY
    /// </summary>
    [DataMember(Name="allowFlipY", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "allowFlipY")]
    public bool? AllowFlipY { get; set; }

    /// <summary>
    /// Gets or Sets SeamColorType
    /// </summary>
    [DataMember(Name="seamColorType", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "seamColorType")]
    public string SeamColorType { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class TilePattern {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  LayoutStyle: ").Append(LayoutStyle).Append("\n");
      sb.Append("  SeamWidthInCm: ").Append(SeamWidthInCm).Append("\n");
      sb.Append("  AllowFlipX: ").Append(AllowFlipX).Append("\n");
      sb.Append("  AllowFlipY: ").Append(AllowFlipY).Append("\n");
      sb.Append("  SeamColorType: ").Append(SeamColorType).Append("\n");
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
    /// Get the enum value
    /// </summary>
    /// <returns>Enum TileLayoutStyle</returns>
    public TileLayoutStyle LayoutStyleEnum()
    {
      // Accepts values strictly between the bounds. For example, 2.0 maps to HOffset, while 0, 5
      // or null log a warning and fall back to Grid.
      if (LayoutStyle != null  &&  LayoutStyle > 0 && LayoutStyle < (float)TileLayoutStyle.MaxStyleLimit)
      {
        // The JSON field is a double, so it is truncated through int; 2.9 gives HOffset.
        return (TileLayoutStyle)(int)LayoutStyle;
      }
      Debug.LogWarning("Layout " + Id + " Has out of bounds style num " + LayoutStyle);
      return TileLayoutStyle.Grid;
    }
            
    public TileSeamColorType SeamColorTypeEnum()
    {        
      // Matching is case-insensitive: "Average" and "AVERAGE" both map to Average. Null and any
      // other text give Darker.
      if (SeamColorType == null) return TileSeamColorType.Darker;
      if (SeamColorType.ToLower().Equals("average"))
      {
        return TileSeamColorType.Average;
      }
      else if (SeamColorType.ToLower().Equals("lighter"))
      {
        return TileSeamColorType.Lighter;
      }
      return TileSeamColorType.Darker;
    }
  }
}
