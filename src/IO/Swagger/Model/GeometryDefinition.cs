using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// GeometryDefinition
  /// </summary>
  [DataContract]
  public class GeometryDefinition : ServerObject {

    /// <summary>
    /// Initializes the <see cref="GeometryDefinition" /> class.
    /// </summary>
    public GeometryDefinition() {}
  
    /// <summary>
    /// Gets or Sets GeometrySource
    /// </summary>
    [DataMember(Name="geometrySource", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "geometrySource")]
    public string GeometrySource { get; set; }

    /// <summary>
    /// Gets or Sets AssetUrl
    /// </summary>
    [DataMember(Name="assetUrl", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "assetUrl")]
    public string AssetUrl { get; set; }

    /// <summary>
    /// Gets or Sets BoundsInCm
    /// </summary>
    [DataMember(Name="boundsInCm", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "boundsInCm")]
    public Position3D BoundsInCm { get; set; }

    /// <summary>
    /// Gets or Sets CategoryDetails
    /// </summary>
    [DataMember(Name="categoryDetails", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "categoryDetails")]
    public List<ProductVariationEntry> CategoryDetails { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class GeometryDefinition {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  GeometrySource: ").Append(GeometrySource).Append("\n");
      sb.Append("  AssetUrl: ").Append(AssetUrl).Append("\n");
      sb.Append("  BoundsInCm: ").Append(BoundsInCm).Append("\n");
      sb.Append("  CategoryDetails: ").Append(CategoryDetails).Append("\n");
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

    // The url of the asset bundle holding the model; empty when there is none.
    public string GetAssetUrl()
    {
      return AssetUrl ?? string.Empty;
    }

    // True when the model comes from an asset bundle rather than a built-in shape.
    public bool IsRemoteSource()
    {
      return GeometrySource != "plane" && AsCounterType() == CounterConstants.CounterType.UNKNOWN;
    }

    public CounterConstants.CounterType AsCounterType()
    {
      return CounterConstants.ServerStringToCounterType(GeometrySource);
    }

    public void LoadPrefab(Action<GameObject, AssetBundle> onLoaded)
    {
      Singleton<GenieDataLibrary>.Instance.ModelCache.ModelForGeometryDefinition(this, onLoaded);
    }

    public override void Cache(ServerObject.CacheLevel level, Action cachingComplete)
    {
      if (GetCacheLevel() == ServerObject.CacheLevel.Full)
      {
        cachingComplete.Invoke();
        return;
      }
      SendCacheMessage("DL Model: " + GetAssetUrl());
      Singleton<GenieDataLibrary>.Instance.ModelCache.ModelForGeometryDefinition(this, (GameObject prefab, AssetBundle bundle) =>
      {
        cachingComplete.Invoke();
      }, true);
    }

    public override ServerObject.CacheLevel GetCacheLevel()
    {
      return Singleton<GenieDataLibrary>.Instance.ModelCache.IsCached(this) ? ServerObject.CacheLevel.Full : ServerObject.CacheLevel.None;
    }

    public override void Delete()
    {
      Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCacheForGeometry(this);
    }
  }
}
