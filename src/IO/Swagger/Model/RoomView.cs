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
  /// RoomView
  /// </summary>
  [DataContract]
  public class RoomView : ServerObject {

    /// <summary>
    /// Initializes the <see cref="RoomView" /> class.
    /// </summary>
    public RoomView() {}
  
    /// <summary>
    /// Gets or Sets CameraTransform
    /// </summary>
    [DataMember(Name="cameraTransform", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "cameraTransform")]
    public TransformItem CameraTransform { get; set; }

    /// <summary>
    /// Gets or Sets RoomParentTransform
    /// </summary>
    [DataMember(Name="roomParentTransform", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "roomParentTransform")]
    public TransformItem RoomParentTransform { get; set; }

    /// <summary>
    /// Gets or Sets Photo
    /// </summary>
    [DataMember(Name="photo", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "photo")]
    public RoomPhoto Photo { get; set; }

    /// <summary>
    /// Gets or Sets Surfaces
    /// </summary>
    [DataMember(Name="surfaces", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "surfaces")]
    public List<Surface> Surfaces { get; set; }

    /// <summary>
    /// Gets or Sets RoomObjects
    /// </summary>
    [DataMember(Name="roomObjects", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "roomObjects")]
    public List<RoomObjectItem> RoomObjects { get; set; }

    /// <summary>
    /// Gets or Sets PaintStrokes
    /// </summary>
    [DataMember(Name="paintStrokes", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "paintStrokes")]
    public List<PaintStrokeItem> PaintStrokes { get; set; }

    /// <summary>
    /// Gets or Sets CompositeImage
    /// </summary>
    [DataMember(Name="compositeImage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "compositeImage")]
    public ImageItem CompositeImage { get; set; }

    /// <summary>
    /// Gets or Sets OutputImage
    /// </summary>
    [DataMember(Name="outputImage", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "outputImage")]
    public ImageItem OutputImage { get; set; }

    /// <summary>
    /// Gets or Sets Shadows
    /// </summary>
    [DataMember(Name="shadows", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "shadows")]
    public float? Shadows { get; set; }

    /// <summary>
    /// Gets or Sets Brightness
    /// </summary>
    [DataMember(Name="brightness", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "brightness")]
    public float? Brightness { get; set; }

    /// <summary>
    /// Gets or Sets Warmth
    /// </summary>
    [DataMember(Name="warmth", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "warmth")]
    public float? Warmth { get; set; }

    /// <summary>
    /// Gets or Sets BrightnessCounters
    /// </summary>
    [DataMember(Name="brightnessCounters", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "brightnessCounters")]
    public float? BrightnessCounters { get; set; }

    /// <summary>
    /// Gets or Sets ColorCounters
    /// </summary>
    [DataMember(Name="colorCounters", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "colorCounters")]
    public ColorItem ColorCounters { get; set; }

    /// <summary>
    /// Gets or Sets CameraFov
    /// </summary>
    [DataMember(Name="cameraFov", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "cameraFov")]
    public float? CameraFov { get; set; }

    /// <summary>
    /// Gets or Sets CmPerSceneUnit
    /// </summary>
    [DataMember(Name="cmPerSceneUnit", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "cmPerSceneUnit")]
    public float? CmPerSceneUnit { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class RoomView {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  CameraTransform: ").Append(CameraTransform).Append("\n");
      sb.Append("  RoomParentTransform: ").Append(RoomParentTransform).Append("\n");
      sb.Append("  Photo: ").Append(Photo).Append("\n");
      sb.Append("  Surfaces: ").Append(Surfaces).Append("\n");
      sb.Append("  RoomObjects: ").Append(RoomObjects).Append("\n");
      sb.Append("  PaintStrokes: ").Append(PaintStrokes).Append("\n");
      sb.Append("  CompositeImage: ").Append(CompositeImage).Append("\n");
      sb.Append("  OutputImage: ").Append(OutputImage).Append("\n");
      sb.Append("  Shadows: ").Append(Shadows).Append("\n");
      sb.Append("  Brightness: ").Append(Brightness).Append("\n");
      sb.Append("  Warmth: ").Append(Warmth).Append("\n");
      sb.Append("  BrightnessCounters: ").Append(BrightnessCounters).Append("\n");
      sb.Append("  ColorCounters: ").Append(ColorCounters).Append("\n");
      sb.Append("  CameraFov: ").Append(CameraFov).Append("\n");
      sb.Append("  CmPerSceneUnit: ").Append(CmPerSceneUnit).Append("\n");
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

    private const float DEFAULT_CAMERA_FOV = 55f;

    public float GetCameraFov()
    {
      return CameraFov ?? DEFAULT_CAMERA_FOV;
    }

    public float GetCmToSceneUnit()
    {
      return CmPerSceneUnit ?? 1f;
    }

    public float GetShadows()
    {
      return Shadows ?? 0f;
    }

    public float GetWarmth()
    {
      return Warmth ?? 0f;
    }

    public float GetBrightness()
    {
      return Brightness ?? 0f;
    }

    public float GetBrightnessCounters()
    {
      return BrightnessCounters ?? 1f;
    }

    public Color GetColorCounters()
    {
      return ColorCounters != null ? ColorCounters.ToColor() : Color.white;
    }

    public void SetShadows(float shadows)
    {
      Shadows = shadows;
    }

    public void SetBrightness(float brightness)
    {
      Brightness = brightness;
    }

    public void SetWarmth(float warmth)
    {
      Warmth = warmth;
    }

    public void SetBrightnessCounters(float brightness)
    {
      BrightnessCounters = brightness;
    }

    public void SetColorCounters(Color color)
    {
      ColorCounters = new ColorItem().Apply(color);
    }

    // The camera the room was photographed with: the view's field of view and the photo's camera, else the view's.
    public void ExtractStartingCameraSettings(out float fov, out TransformItem cameraTransform)
    {
      fov = GetCameraFov();
      cameraTransform = Photo != null && Photo.CameraTransform != null ? Photo.CameraTransform : CameraTransform;
    }
  }
}
