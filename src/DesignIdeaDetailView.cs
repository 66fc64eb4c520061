/*
 * Fills a detail screen for the design inspiration currently selected in the project editor:
 * title, description, brand, image, favorite state and one button per product it uses. On
 * activation it subscribes to its favorite button and to the static material button events, and on
 * resignation it removes those handlers and destroys the product buttons, so the two calls must
 * stay paired. Product buttons are built later, when the data library delivers the products;
 * picking one stores it as the selected product and opens the material detail view. Sharing
 * watermarks the loaded image and hands a file path to the native share sheet.
 */
using IO.Swagger.Model;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DesignIdeaDetailView : StayInPlaceViewController
{
    public Text HeaderTitle;
    public Image DesignImage;

    public Text Brand;
    public Text Title;
    public Text Description;
    public FavoriteButton FavoriteButton;
    public Button ShareButton;
    public GameObject MaterialBrowserButtonGrid;
    public GameObject MaterialBrowserButtonPrefab;
    public GameObject MaterialDetailViewPrefab;
    public GameObject LoadingIndicator;
    public GameObject RefreshButton;

    /// <summary>
    /// Set on activation from the project editor's selection; the async callbacks and the share
    /// button read it afterwards.
    /// </summary>
    protected DesignInspiration myDesignInspiration;

    public delegate void FavoriteRequest(string designInspirationId, bool isFavorite);
    /// <summary>
    /// Raised after a favorite change for the shown inspiration has been stored in the data
    /// library, with its id and new state.
    /// </summary>
    public static event FavoriteRequest OnFavoriteRequest;

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        // With nothing selected the view keeps its previous content and subscribes to nothing; the
        // removals in DidResignActiveView then have no effect.
        if (Singleton<ProjectEditor>.Instance.CurrentlySelectedDesignInspiration != null)
        {
            myDesignInspiration = Singleton<ProjectEditor>.Instance.CurrentlySelectedDesignInspiration;
            // A null title becomes empty so that the upper-casing for the header below cannot
            // throw.
            Title.text = (myDesignInspiration.Title != null) ? myDesignInspiration.Title : string.Empty;
            HeaderTitle.text = Title.text.ToUpper();
            Description.text = myDesignInspiration.Description;
            Brand.text = myDesignInspiration.GetBrandFriendlyName();
            RefreshInspirationImage();

            FavoriteButton.OnFavoriteStateChanged += HandleFavoriteStateChanged;
            // Without an id there is nothing to favorite, so the button is hidden.
            if (myDesignInspiration.Id != null)
            {
                FavoriteButton.gameObject.SetActive(true);
                FavoriteButton.Id = myDesignInspiration.Id;
                FavoriteButton.IsFavorited = Singleton<GenieDataLibrary>.Instance.IsFavoriteInspiration(myDesignInspiration.Id);
            }
            else
            {
                FavoriteButton.gameObject.SetActive(false);
            }

            if (myDesignInspiration.ProductsUsed != null && myDesignInspiration.ProductsUsed.Count > 0)
            {
                // The grid's parent holds the whole products section, so the section is hidden
                // when the inspiration lists no products.
                MaterialBrowserButtonGrid.transform.parent.gameObject.SetActive(true);
                // Buttons are created later in HandleSurfaceTreatmentsAvailable, once the library
                // returns the products.
                Singleton<GenieDataLibrary>.Instance.FetchProducts(myDesignInspiration.ProductsUsed, HandleSurfaceTreatmentsAvailable);
            }
            else
            {
                MaterialBrowserButtonGrid.transform.parent.gameObject.SetActive(false);
            }

            MaterialBrowserButton.OnMaterialSelected += MaterialSelected;
            MaterialBrowserButton.OnMaterialFavorited += MaterialFavorited;
        }
    }

    public void RefreshInspirationImage()
    {
        // Shows the spinner and hides the retry button until the load reports back.
        LoadingIndicator.SetActive(true);
        RefreshButton.SetActive(false);
        myDesignInspiration.Image.LoadImage((Texture2D imageTexture) =>
        {
            // Unity's overloaded equality makes a destroyed view compare equal to null, so a load
            // finishing after the view is gone does nothing.
            if (this == null)
            {
                return;
            }

            if (LoadingIndicator != null)
            {
                LoadingIndicator.SetActive(false);
            }

            // On a null texture the retry button reappears, letting the user call this method
            // again.
            if (DesignImage != null && imageTexture != null)
            {
                DesignImage.sprite = Sprite.Create(imageTexture, new Rect(0f, 0f, imageTexture.width, imageTexture.height), Vector2.zero);
            }
            else if (RefreshButton != null)
            {
                RefreshButton.SetActive(true);
            }
        });
    }

    private void HandleSurfaceTreatmentsAvailable(List<Product> products)
    {
        if (this == null || myDesignInspiration == null || myDesignInspiration.ProductsUsed == null)
        {
            return;
        }

        // Walks the inspiration's own id list, so buttons follow that order; ids with no match in
        // the returned list are skipped, and a repeated id gives a repeated button.
        foreach (string productId in myDesignInspiration.ProductsUsed)
        {
            Product productToProcess = products.Find(x => x.Id.Equals(productId));

            if (productToProcess != null)
            {
                GameObject newMaterialBrowserButton = (GameObject)GameObject.Instantiate(MaterialBrowserButtonPrefab);
                MaterialBrowserButton newMaterialBrowserButtonScript = newMaterialBrowserButton.GetComponent<MaterialBrowserButton>();
                // Parented with a reset local transform so the grid places and sizes the button.
                newMaterialBrowserButton.transform.SetParent(MaterialBrowserButtonGrid.transform);
                newMaterialBrowserButton.transform.localScale = Vector3.one;
                newMaterialBrowserButton.transform.localPosition = Vector3.zero;
                newMaterialBrowserButton.transform.localRotation = Quaternion.identity;

                newMaterialBrowserButtonScript.AssignedProduct = productToProcess;
                newMaterialBrowserButtonScript.RefreshThumbnailImage();
                newMaterialBrowserButtonScript.favoriteButton.Id = productToProcess.Id;
                newMaterialBrowserButtonScript.favoriteButton.IsFavorited = Singleton<GenieDataLibrary>.Instance.IsFavoriteProduct(productToProcess.Id);
            }
        }
    }

    private void HandleFavoriteStateChanged(string id, bool isFavorite)
    {
        // The favorite button may report any id, so only changes for the shown inspiration are
        // stored and forwarded.
        if (myDesignInspiration == null || myDesignInspiration.Id.Equals(id) == false)
        {
            return;
        }

        // Stored before the event fires, so listeners see the library already updated.
        Singleton<GenieDataLibrary>.Instance.SetFavoriteInspiration(myDesignInspiration, isFavorite);

        if (OnFavoriteRequest != null)
        {
            OnFavoriteRequest(id, isFavorite);
        }

        AnalyticsEngine.ControlTouchedEvent("Design Inspiration Detail Favorite Button");
    }

    public override void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidResignActiveView(transitionDirection);

        FavoriteButton.OnFavoriteStateChanged -= HandleFavoriteStateChanged;

        MaterialBrowserButton.OnMaterialSelected -= MaterialSelected;
        MaterialBrowserButton.OnMaterialFavorited -= MaterialFavorited;

        // Destroy takes effect at the end of the frame, so the loop still visits every child; each
        // thumbnail loaded in HandleSurfaceTreatmentsAvailable is unloaded first.
        foreach (Transform transform in MaterialBrowserButtonGrid.transform)
        {
            MaterialBrowserButton materialBrowserButton = transform.GetComponent<MaterialBrowserButton>();

            if (materialBrowserButton != null)
            {
                materialBrowserButton.AssignedProduct.HeroImage.UnloadThumbnail();
            }

            Destroy(transform.gameObject);
        }
    }

    private void MaterialSelected(Product surfaceTreatment, MaterialBrowserButton materialBrowserButton)
    {
        // Stored on the project editor before the material detail view is opened.
        Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct = surfaceTreatment;
        TransitionToNewView(MaterialDetailViewPrefab);
    }

    private void MaterialFavorited(Product surfaceTreatment, bool isFavorite)
    {
        Singleton<GenieDataLibrary>.Instance.SetFavoriteProduct(surfaceTreatment, isFavorite);
    }

    public void ShareButtonPressed()
    {
        // A local copy, so the callback shares the inspiration shown at press time even if the
        // view changes before the image loads.
        DesignInspiration theDesignInspiration = myDesignInspiration;

        // Only an ImageItem can be loaded here; any other image type makes the button do nothing.
        if (theDesignInspiration.Image is IO.Swagger.Model.ImageItem)
        {
            (theDesignInspiration.Image as IO.Swagger.Model.ImageItem).LoadImage((Texture2D imageTexture) =>
            {
                // The share path below uses the same file name, so the two strings must stay in
                // step.
                imageTexture.AddBrandMark(Singleton<ProjectEditor>.Instance.DefaultAppLogoTexture, "WatermarkShareDesignInspirationImage.jpg");

                NativeShare.Share(
                    @"Check out this inspiring design I found  - " + theDesignInspiration.Title + @"!",
                    Path.Combine(Application.persistentDataPath, "WatermarkShareDesignInspirationImage.jpg"),
                    string.Empty,
                    "Design Inspiration");

                AnalyticsEngine.CustomEvent("Shared",
                    new Dictionary<string, object> {
                            { "name", theDesignInspiration.Title },
                            { "type", "Design Inspiration" },
                            { "brand", theDesignInspiration.GetBrandFriendlyName()  },
                            { "source", "Design Inspiration Detail"  }
                    });

                AnalyticsEngine.ControlTouchedEvent("Design Inspiration Detail Share Button");
            });
        }
    }
}
