/*
 * Models a catalog product that can be serialized and that resolves its brand, collection and
 * substance configs by id through the shared GenieDataLibrary singleton. It builds a default
 * ProductSelection that uses the first substance config. It also caches and deletes client side
 * resources, which it gathers into a list of parts: the hero image and, for the SurfaceTreatment
 * and RoomObjectDefinition subclasses, their textures and geometry variations. Caching is
 * asynchronous and strictly sequential: each part's completion callback starts the next part, and
 * the chain ends by calling CacheQueue.CallAndClear.
 */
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
  /// Product
  /// </summary>
  [DataContract]
  public class Product : ServerObject {

    /// <summary>
    /// Initializes the <see cref="Product" /> class.
    /// </summary>
    public Product() {}
  
    /// <summary>
    /// Gets or Sets FriendlyName
    /// </summary>
    [DataMember(Name="friendlyName", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "friendlyName")]
    public string FriendlyName { get; set; }

    /// <summary>
    /// Gets or Sets Description
    /// </summary>
    [DataMember(Name="description", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "description")]
    public string Description { get; set; }

    /// <summary>
    /// Gets or Sets Category
    /// </summary>
    [DataMember(Name="category", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "category")]
    public string Category { get; set; }

    /// <summary>
    /// Gets or Sets Color
    /// </summary>
    [DataMember(Name="color", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "color")]
    public string Color { get; set; }

    /// <summary>
    /// Gets or Sets Suitability
    /// </summary>
    [DataMember(Name="suitability", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "suitability")]
    public string Suitability { get; set; }

    /// <summary>
    /// Gets or Sets PurchaseUrl
    /// </summary>
    [DataMember(Name="purchaseUrl", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "purchaseUrl")]
    public string PurchaseUrl { get; set; }

    /// <summary>
    /// Gets or Sets RequestInfo
    /// </summary>
    [DataMember(Name="requestInfo", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "requestInfo")]
    public string RequestInfo { get; set; }

    /// <summary>
    /// Gets or Sets BrandId
    /// </summary>
    [DataMember(Name="brandId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "brandId")]
    public string BrandId { get; set; }

    /// <summary>
    /// Gets or Sets CollectionId
    /// </summary>
    [DataMember(Name="collectionId", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "collectionId")]
    public string CollectionId { get; set; }

    /// <summary>
    /// Gets or Sets HeroImage
    /// </summary>
    [DataMember(Name="heroImage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "heroImage")]
    public ImageItem HeroImage { get; set; }

    /// <summary>
    /// Gets or Sets SubstanceConfigIds
    /// </summary>
    [DataMember(Name="substanceConfigIds", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "substanceConfigIds")]
    public List<string> SubstanceConfigIds { get; set; }

    /// <summary>
    /// Gets or Sets SurfaceConstraint
    /// </summary>
    [DataMember(Name="surfaceConstraint", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaceConstraint")]
    public SurfaceConstraint SurfaceConstraint { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class Product {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  FriendlyName: ").Append(FriendlyName).Append("\n");
      sb.Append("  Description: ").Append(Description).Append("\n");
      sb.Append("  Category: ").Append(Category).Append("\n");
      sb.Append("  Color: ").Append(Color).Append("\n");
      sb.Append("  Suitability: ").Append(Suitability).Append("\n");
      sb.Append("  PurchaseUrl: ").Append(PurchaseUrl).Append("\n");
      sb.Append("  RequestInfo: ").Append(RequestInfo).Append("\n");
      sb.Append("  BrandId: ").Append(BrandId).Append("\n");
      sb.Append("  CollectionId: ").Append(CollectionId).Append("\n");
      sb.Append("  HeroImage: ").Append(HeroImage).Append("\n");
      sb.Append("  SubstanceConfigIds: ").Append(SubstanceConfigIds).Append("\n");
      sb.Append("  SurfaceConstraint: ").Append(SurfaceConstraint).Append("\n");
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
    /// Converts the free-text Category string into the enum that Project.GetProducts uses to filter
    /// by category.
    /// </summary>
    public ProductCategory.Category CategoryAsEnum()
    {
      return ProductCategory.EnumForString(Category);
    }

    public Brand GetBrand()
    {
      // Looks up BrandId in the library singleton; GetBrandFriendlyName and GetBrandVideo treat a
      // null result as "no brand".
      return Singleton<GenieDataLibrary>.Instance.GetBrand(BrandId);
    }

    public string GetBrandFriendlyName()
    {
      Brand brand = GetBrand();
      // Returns an empty string instead of null when the brand can't be found, so callers can show
      // the name without checking for null.
      return brand != null ? brand.FriendlyName : string.Empty;
    }

    // The brand's video, or null when it has none.
    public VideoItem GetBrandVideo()
    {
      Brand brand = GetBrand();
      return brand != null ? brand.Video : null;
    }

    public Collection GetCollection()
    {
      // Same lookup pattern as GetBrand, keyed by CollectionId; no null handling is added here.
      return Singleton<GenieDataLibrary>.Instance.GetCollection(CollectionId);
    }

    public string GetRequestInfo()
    {
      return RequestInfo;
    }

    public bool HasSubstanceConfigs()
    {
      // A null list and an empty list both count as having no configs; this guards the
      // SubstanceConfigIds[0] reads in DefaultProductSelection and its override.
      return SubstanceConfigIds != null && SubstanceConfigIds.Count > 0;
    }

    public List<SubstanceConfig> SupportedSubstanceConfigs()
    {
      List<SubstanceConfig> configs = new List<SubstanceConfig>();
      if (HasSubstanceConfigs())
      {
        // Ids the library can't resolve are dropped without error, so the result keeps the list's
        // order but may be shorter; for example ids a, b, c with b unknown give the configs for a
        // and c.
        foreach (string configId in SubstanceConfigIds)
        {
          SubstanceConfig config = Singleton<GenieDataLibrary>.Instance.GetSubstanceConfig(configId);
          if (config != null)
          {
            configs.Add(config);
          }
        }
      }
      return configs;
    }

    /// <summary>
    /// RoomObjectDefinition overrides this to also choose a geometry. The substance config is the
    /// first id, or null when there are none.
    /// </summary>
    public virtual ProductSelection DefaultProductSelection()
    {
      ProductSelection selection = new ProductSelection()
      {
        Product = this,
        SubstanceConfigId = HasSubstanceConfigs() ? SubstanceConfigIds[0] : null
      };
      // The id is set after construction from a fresh GUID, so two default selections of the same
      // product never share an id.
      selection.Id = selection.GenerateId();
      return selection;
    }

    public override void Cache(ServerObject.CacheLevel level, Action cachingComplete)
    {
      // When every part already reports Full, the callback runs at once and CacheQueue is not
      // touched.
      if (GetCacheLevel() == ServerObject.CacheLevel.Full)
      {
        cachingComplete.Invoke();
      }
      else if (CacheQueue.Add(cachingComplete))
      {
        // Runs only when CacheQueue.Add returns true. The chain it starts walks the parts from
        // index 0 and ends with CacheQueue.CallAndClear.
        SendCacheMessage("Caching " + FriendlyName);
        CacheParts(CachedParts(), 0, level);
      }
    }

    /// <summary>
    /// The product is Full only if every part is Full; any other part level collapses the whole
    /// product to None, never to a partial level. A product with no parts reports Full.
    /// </summary>
    public override ServerObject.CacheLevel GetCacheLevel()
    {
      foreach (ServerObject part in CachedParts())
      {
        if (part.GetCacheLevel() != ServerObject.CacheLevel.Full)
        {
          return ServerObject.CacheLevel.None;
        }
      }
      return ServerObject.CacheLevel.Full;
    }

    /// <summary>
    /// The product itself holds nothing to delete; each part returned by CachedParts deletes its
    /// own resources.
    /// </summary>
    public override void Delete()
    {
      foreach (ServerObject part in CachedParts())
      {
        part.Delete();
      }
    }

    // The objects holding this product's client side resources: images, textures and models.
    private List<ServerObject> CachedParts()
    {
      List<ServerObject> parts = new List<ServerObject>();
      if (HeroImage != null)
      {
        parts.Add(HeroImage);
      }
      // Uses runtime type tests so that one method also serves the subclasses; a SurfaceTreatment
      // contributes only variations whose SourceTexture is non-null.
      SurfaceTreatment treatment = this as SurfaceTreatment;
      if (treatment != null && treatment.Variations != null)
      {
        parts.AddRange(treatment.Variations.Where(variation => variation.SourceTexture != null).Select(variation => (ServerObject)variation.SourceTexture));
      }
      RoomObjectDefinition definition = this as RoomObjectDefinition;
      if (definition != null)
      {
        if (definition.Texture != null)
        {
          parts.Add(definition.Texture);
        }
        // GetVariations never returns null, and each geometry definition is itself a part, cast to
        // ServerObject.
        parts.AddRange(definition.GetVariations().Cast<ServerObject>());
      }
      return parts;
    }

    /// <summary>
    /// Caches one part at a time: each part's completion callback calls this method with index + 1.
    /// With parts [hero, texture] it caches the hero, then the texture, and at index 2 &gt;= Count
    /// 2 it calls CallAndClear; an empty list reaches CallAndClear at once. If a part never invokes
    /// its callback, the chain stops there.
    /// </summary>
    private void CacheParts(List<ServerObject> parts, int index, ServerObject.CacheLevel level)
    {
      if (index >= parts.Count)
      {
        CacheQueue.CallAndClear();
        return;
      }
      parts[index].Cache(level, () =>
      {
        CacheParts(parts, index + 1, level);
      });
    }
  }
}
