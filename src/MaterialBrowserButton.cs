using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A product card of the material browsers and detail views (the product twin of InspirationCard):
/// shows the product's name and thumbnail, and reports when it is pressed or (un)favourited.
/// </summary>
public class MaterialBrowserButton : MonoBehaviour
{
    public delegate void MaterialSelectedDelegate(Product product, MaterialBrowserButton materialBrowserButton);

    public delegate void MaterialFavoritedDelegate(Product product, bool isFavorite);

    public static event MaterialSelectedDelegate OnMaterialSelected;

    public static event MaterialFavoritedDelegate OnMaterialFavorited;

    /// <summary>
    /// UI element that displays the thumbnail image of the product
    /// </summary>
    public RawImage ThumbnailImage;

    /// <summary>
    /// UI element for displaying the name of the product
    /// </summary>
    public Text NameText;

    /// <summary>
    /// Favorite Button object
    /// </summary>
    public FavoriteButton favoriteButton;

    private Product assignedProduct;

    public Product AssignedProduct
    {
        get { return assignedProduct; }
        set
        {
            if (value != null && value.Equals(assignedProduct))
            {
                return;
            }
            assignedProduct = value;
            if (assignedProduct != null)
            {
                NameText.text = assignedProduct.FriendlyName;
                favoriteButton.Id = assignedProduct.Id;
                favoriteButton.IsFavorited = Singleton<GenieDataLibrary>.Instance.IsFavoriteProduct(assignedProduct.Id);
                favoriteButton.SetInteractive(true);
            }
            RefreshThumbnailImage();
        }
    }

    /// <summary>
    /// Shows a name only (a placeholder before the page's products are loaded): the product is dropped.
    /// </summary>
    public string MaterialName
    {
        set
        {
            if (NameText.text != value)
            {
                NameText.text = value;
                if (assignedProduct != null)
                {
                    Unload();
                    assignedProduct = null;
                }

                favoriteButton.IsFavorited = false;
                favoriteButton.SetInteractive(false);
            }
        }
    }

    private void OnEnable()
    {
        favoriteButton.OnFavoriteButtonChanged += MaterialFavorited;
    }

    private void OnDisable()
    {
        favoriteButton.OnFavoriteButtonChanged -= MaterialFavorited;
    }

    private void Awake()
    {
        GenieDataLibrary.OnFavoriteStateChanged += OnFavoriteProductStateChanged;
    }

    private void OnDestroy()
    {
        GenieDataLibrary.OnFavoriteStateChanged -= OnFavoriteProductStateChanged;
    }

    private void MaterialFavorited(bool isFavorite)
    {
        if (OnMaterialFavorited != null && AssignedProduct != null)
        {
            OnMaterialFavorited(AssignedProduct, isFavorite);
        }
    }

    private void OnFavoriteProductStateChanged(Product product, bool isFavorite)
    {
        if (AssignedProduct != null && AssignedProduct.Equals(product))
        {
            favoriteButton.IsFavorited = isFavorite;
        }
    }

    /// <summary>
    /// Loads the product's thumbnail into the image
    /// </summary>
    public void RefreshThumbnailImage()
    {
        if ((this == null) || (assignedProduct == null) || (assignedProduct.HeroImage == null))
        {
            return;
        }

        Product productBeforeLoad = assignedProduct;
        assignedProduct.HeroImage.LoadThumbnail(thumbnailTexture =>
        {
            if ((this != null) && productBeforeLoad.Equals(assignedProduct) && thumbnailTexture != null)
            {
                ThumbnailImage.texture = thumbnailTexture;
            }
        });
    }

    /// <summary>
    /// Shows the empty texture in place of the thumbnail and frees the thumbnail
    /// </summary>
    private void Unload()
    {
        ThumbnailImage.texture = ProjectEditor.Instance.DefaultNullTexture;
        if (assignedProduct.HeroImage != null)
        {
            assignedProduct.HeroImage.UnloadThumbnail();
        }
    }

    /// <summary>
    /// Called when the card's button is pressed
    /// </summary>
    public void MaterialButtonPressed()
    {
        if (OnMaterialSelected != null && AssignedProduct != null)
        {
            OnMaterialSelected(AssignedProduct, this);
        }
    }
}
