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
  /// AppClient
  /// </summary>
  [DataContract]
  public class AppClient : ServerObject {

    /// <summary>
    /// Initializes the <see cref="AppClient" /> class.
    /// </summary>
    public AppClient() {}
  
    /// <summary>
    /// Gets or Sets FavoriteProducts
    /// </summary>
    [DataMember(Name="favoriteProducts", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "favoriteProducts")]
    public List<string> FavoriteProducts { get; set; }

    /// <summary>
    /// Gets or Sets MinAndroidVersion
    /// </summary>
    [DataMember(Name="minAndroidVersion", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "minAndroidVersion")]
    public int? MinAndroidVersion { get; set; }

    /// <summary>
    /// Gets or Sets AndroidDownloadUrl
    /// </summary>
    [DataMember(Name="androidDownloadUrl", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "androidDownloadUrl")]
    public string AndroidDownloadUrl { get; set; }

    /// <summary>
    /// Gets or Sets PromoVideo
    /// </summary>
    [DataMember(Name="promoVideo", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "promoVideo")]
    public VideoItem PromoVideo { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class AppClient {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  FavoriteProducts: ").Append(FavoriteProducts).Append("\n");
      sb.Append("  MinAndroidVersion: ").Append(MinAndroidVersion).Append("\n");
      sb.Append("  AndroidDownloadUrl: ").Append(AndroidDownloadUrl).Append("\n");
      sb.Append("  PromoVideo: ").Append(PromoVideo).Append("\n");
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
