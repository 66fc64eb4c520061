/*
 * Models a saved room project made of RoomViews, and treats a null Views, Surfaces, RoomObjects or
 * Children list as empty throughout. It collects the products applied to surfaces and to nested
 * room objects, filtered by null treatment and category and deduplicated by id. The first view is
 * the default, and the load and unload helpers for its photo, composite image and thumbnail all
 * pass the result to a callback. Clone makes a deep copy through a JSON round trip, then gives the
 * project, views and surfaces new ids and copies their image and mask files.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using System.IO;

using System.ComponentModel.DataAnnotations;

namespace IO.Swagger.Model {
  /// <summary>
  /// Project
  /// </summary>
  [DataContract]
  public class Project : ServerObject {

    /// <summary>
    /// Initializes the <see cref="Project" /> class.
    /// </summary>
    public Project() {}
  
    /// <summary>
    /// Gets or Sets Name
    /// </summary>
    [DataMember(Name="name", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or Sets Views
    /// </summary>
    [DataMember(Name="views", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "views")]
    public List<RoomView> Views { get; set; }

    /// <summary>
    /// Gets or Sets IsSampleClone
    /// </summary>
    [DataMember(Name="isSampleClone", EmitDefaultValue=false)]
    [JsonProperty(PropertyName = "isSampleClone")]
    public bool? IsSampleClone { get; set; }

    /// <summary>
    /// Gets the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()  {
      var sb = new StringBuilder();
      sb.Append("partial class Project {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  UpdatedAt: ").Append(UpdatedAt).Append("\n");
      sb.Append("  DeletedAt: ").Append(DeletedAt).Append("\n");
      sb.Append("  Name: ").Append(Name).Append("\n");
      sb.Append("  Views: ").Append(Views).Append("\n");
      sb.Append("  IsSampleClone: ").Append(IsSampleClone).Append("\n");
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

    public RoomView DefaultView()
    {
      // Returns null when Views is null or empty, and every default-image helper below builds on
      // that.
      return Views != null && Views.Count > 0 ? Views[0] : null;
    }

    // The products used on the project's surfaces and room objects.
    public List<Product> GetProducts(bool includeDuplicates = false, bool includeNullTreatment = false, List<ProductCategory.Category> categories = null)
    {
      List<Product> products = new List<Product>();
      // All products are gathered first, including nulls, so that the filters and dedup below run
      // in one place.
      List<Product> used = new List<Product>();
      foreach (RoomView view in Views ?? new List<RoomView>())
      {
        foreach (Surface surface in view.Surfaces ?? new List<Surface>())
        {
          if (surface.SurfaceTreatmentApplication != null)
          {
            used.Add(surface.SurfaceTreatmentApplication.Product);
          }
        }
        AddRoomObjectProducts(view.RoomObjects, used);
      }
      foreach (Product product in used)
      {
        // Null entries are always skipped; a product the library calls a null treatment is kept
        // only when includeNullTreatment is true.
        if (product == null || (!includeNullTreatment && GenieDataLibrary.IsNullTreatment(product)))
        {
          continue;
        }
        // A null categories list means no category filter at all.
        if (categories != null && !categories.Contains(product.CategoryAsEnum()))
        {
          continue;
        }
        // Dedups by Id and keeps the first occurrence, so products A, B, A give [A, B], or [A, B,
        // A] with includeDuplicates.
        if (includeDuplicates || !products.Any(entry => entry.Id == product.Id))
        {
          products.Add(product);
        }
      }
      return products;
    }

    // Deletes the project's images and masks from the disk.
    public void DeleteResources()
    {
      foreach (RoomView view in Views ?? new List<RoomView>())
      {
        if (view.Photo != null && view.Photo.Image != null)
        {
          view.Photo.Image.Delete();
        }
        if (view.CompositeImage != null)
        {
          view.CompositeImage.Delete();
        }
        if (view.OutputImage != null)
        {
          view.OutputImage.Delete();
        }
        foreach (Surface surface in view.Surfaces ?? new List<Surface>())
        {
          // Besides the images, each surface's flood fill cache is cleared.
          surface.DeleteFloodFillCache();
        }
      }
    }

    // A copy with new ids and its own copies of the image and mask files.
    public void Clone(Action<Project, bool> onCloned)
    {
      // TypeNameHandling.All writes the runtime type names, so subclasses such as
      // RoomObjectDefinition products come back with their own types rather than the declared base
      // types.
      JsonSerializerSettings settings = new JsonSerializerSettings()
      {
        TypeNameHandling = TypeNameHandling.All
      };
      // Serializing and then deserializing yields a deep copy that shares no objects with this
      // project.
      Project copy = JsonConvert.DeserializeObject<Project>(JsonConvert.SerializeObject(this, settings), settings);
      copy.Id = ModelExtensions.NewGuid();
      bool successful = true;
      foreach (RoomView view in copy.Views ?? new List<RoomView>())
      {
        view.Id = ModelExtensions.NewGuid();
        if (view.Photo != null)
        {
          // Photo cloning reports through a callback, which replaces the copy's photo and ANDs its
          // success into the overall flag.
          view.Photo.Clone((RoomPhoto photoCopy, bool photoCopied) =>
          {
            view.Photo = photoCopy;
            successful = successful && photoCopied;
          });
        }
        if (view.CompositeImage != null)
        {
          // The image items are swapped for copies that come with their own files.
          view.CompositeImage = view.CompositeImage.CloneWithFiles();
        }
        if (view.OutputImage != null)
        {
          view.OutputImage = view.OutputImage.CloneWithFiles();
        }
        foreach (Surface surface in view.Surfaces ?? new List<Surface>())
        {
          // The mask path is read before the new id is set and read again inside File.Copy after
          // it, so the order of these two lines decides the source and destination names; the copy
          // overwrites any existing file.
          string maskPath = Path.Combine(Application.persistentDataPath, surface.GetMaskTextureFilename());
          surface.Id = ModelExtensions.NewGuid();
          // A surface without a mask file on disk is skipped and does not affect the success flag.
          if (File.Exists(maskPath))
          {
            File.Copy(maskPath, Path.Combine(Application.persistentDataPath, surface.GetMaskTextureFilename()), true);
          }
        }
      }
      // The flag reflects only the photo clones; failures in image or mask copying are not
      // counted.
      onCloned(copy, successful);
    }

    public void DefaultRoomImage(Action<Texture2D> onLoaded)
    {
      ImageItem image = DefaultPhotoImage();
      // The callback is still invoked, with null, when there is no default photo image.
      if (image == null)
      {
        onLoaded(null);
        return;
      }
      image.LoadImage(onLoaded);
    }

    // The rendered room's thumbnail when there is one, else the photo's.
    public void DefaultThumbnail(Action<Texture2D> onLoaded)
    {
      ImageItem image = DefaultThumbnailImage();
      if (image == null)
      {
        onLoaded(null);
        return;
      }
      // Loads the thumbnail rather than the full image; UnloadDefaultThumbnail releases the same
      // item.
      image.LoadThumbnail(onLoaded);
    }

    // The rendered room when there is one, else the photo.
    public void DefaultRoomCompositeImage(Action<Texture2D> onLoaded)
    {
      RoomView view = DefaultView();
      // The composite is used only when its texture file exists on disk; otherwise this falls back
      // to the photo.
      if (view != null && view.CompositeImage != null && view.CompositeImage.ImageTextureFileExists())
      {
        view.CompositeImage.LoadImage(onLoaded);
        return;
      }
      DefaultRoomImage(onLoaded);
    }

    /// <summary>
    /// Unloads both the photo and the composite, whichever of them DefaultRoomCompositeImage
    /// actually loaded.
    /// </summary>
    public void UnloadDefaultRoomImage()
    {
      ImageItem image = DefaultPhotoImage();
      if (image != null)
      {
        image.UnloadImage();
      }
      RoomView view = DefaultView();
      if (view != null && view.CompositeImage != null)
      {
        view.CompositeImage.UnloadImage();
      }
    }

    public void UnloadDefaultThumbnail()
    {
      ImageItem image = DefaultThumbnailImage();
      if (image != null)
      {
        image.UnloadThumbnail();
      }
    }

    private ImageItem DefaultThumbnailImage()
    {
      RoomView view = DefaultView();
      // Uses the same composite-file test as DefaultRoomCompositeImage, so the thumbnail comes
      // from the same source as the full image.
      return view != null && view.CompositeImage != null && view.CompositeImage.ImageTextureFileExists() ? view.CompositeImage : DefaultPhotoImage();
    }

    private ImageItem DefaultPhotoImage()
    {
      RoomView view = DefaultView();
      return view != null && view.Photo != null ? view.Photo.Image : null;
    }

    /// <summary>
    /// Walks the room object tree recursively, depth first, adding a parent's product before those
    /// of its children; null products are added here and filtered out later by GetProducts.
    /// </summary>
    private void AddRoomObjectProducts(List<RoomObjectItem> roomObjects, List<Product> used)
    {
      foreach (RoomObjectItem roomObject in roomObjects ?? new List<RoomObjectItem>())
      {
        if (roomObject.RoomObjectSelection != null)
        {
          used.Add(roomObject.RoomObjectSelection.Product);
        }
        AddRoomObjectProducts(roomObject.Children, used);
      }
    }
  }
}
