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
  /// DesignInspiration
  /// </summary>
  [DataContract]
  public class DesignInspiration : ServerObject {

    /// <summary>
    /// Initializes the <see cref="DesignInspiration" /> class.
    /// </summary>
    public DesignInspiration() {}
  
    /// <summary>
    /// Gets or Sets Title
    /// </summary>
    [DataMember(Name="title", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "title")]
    public string Title { get; set; }

    /// <summary>
    /// Gets or Sets Description
    /// </summary>
    [DataMember(Name="description", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "description")]
    public string Description { get; set; }

    /// <summary>
    /// Gets or Sets Usage
    /// </summary>
    [DataMember(Name="usage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "usage")]
    public string Usage { get; set; }

    /// <summary>
    /// Gets or Sets BrandId
    /// </summary>
    [DataMember(Name="brandId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "brandId")]
    public string BrandId { get; set; }

    /// <summary>
    /// Gets or Sets Image
    /// </summary>
    [DataMember(Name="image", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "image")]
    public ImageItem Image { get; set; }

    /// <summary>
    /// Gets or Sets ProductsUsed
    /// </summary>
    [DataMember(Name="productsUsed", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "productsUsed")]
    public List<string> ProductsUsed { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class DesignInspiration {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Title: ").Append(Title).Append("\n");
      sb.Append("  Description: ").Append(Description).Append("\n");
      sb.Append("  Usage: ").Append(Usage).Append("\n");
      sb.Append("  BrandId: ").Append(BrandId).Append("\n");
      sb.Append("  Image: ").Append(Image).Append("\n");
      sb.Append("  ProductsUsed: ").Append(ProductsUsed).Append("\n");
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

    public string GetBrandFriendlyName()
    {
      Brand brand = Singleton<GenieDataLibrary>.Instance.GetBrand(BrandId);
      return brand != null ? brand.FriendlyName : string.Empty;
    }

    public override void Delete()
    {
      if (Image != null)
      {
        Image.Delete();
      }
    }
  }
}
