using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// Wrapper to the API results to be able to deserialize base class and common data
  /// </summary>
  [DataContract]
  public class PagedAPIResult : APIResult {

    /// <summary>
    /// Initializes the <see cref="PagedAPIResult" /> class.
    /// </summary>
    public PagedAPIResult() {}
  
    /// <summary>
    /// Gets or Sets Total
    /// </summary>
    [DataMember(Name="total", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "total")]
    public int? Total { get; set; }

    /// <summary>
    /// Gets or Sets PerPage
    /// </summary>
    [DataMember(Name="perPage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "perPage")]
    public int? PerPage { get; set; }

    /// <summary>
    /// Gets or Sets CurrentPage
    /// </summary>
    [DataMember(Name="currentPage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "currentPage")]
    public int? CurrentPage { get; set; }

    /// <summary>
    /// Gets or Sets LastPage
    /// </summary>
    [DataMember(Name="lastPage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "lastPage")]
    public int? LastPage { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class PagedAPIResult {\n");
      sb.Append("  Error: ").Append(Error).Append("\n");
      sb.Append("  Total: ").Append(Total).Append("\n");
      sb.Append("  PerPage: ").Append(PerPage).Append("\n");
      sb.Append("  CurrentPage: ").Append(CurrentPage).Append("\n");
      sb.Append("  LastPage: ").Append(LastPage).Append("\n");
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
