/*
 * Shows the details of the product selected in the ProjectEditor singleton: its text, hero image,
 * favorite state, promo video and sample buttons, and a table with one row per variation.
 * WillBecomeActiveView fills everything from that product, starts the asynchronous hero image load
 * and attaches the favorite handler. WillResignActiveView detaches the handler, unloads the image
 * and resets the sprite. The order, video, share and request-sample handlers all read the shared
 * currentProduct field, so they depend on WillBecomeActiveView having run first. Image callbacks
 * may finish after the view has resigned, so they re-check the view and the product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class MaterialDetailView : StayInPlaceViewController
{
    /// <summary>
    /// Column widths are percentages of this value: a DetailWidth of 25 with a value of 800 gives a
    /// 200-unit column.
    /// </summary>
    public float RowWidthForPercentageCalculation;
    public ResizeableTextTableRow VariationsTableHeader;
    public Text HeaderTitle;
    public Image MaterialImage;

    public Text Title;
    public Text Brand;
    public Text Description;
    public FavoriteButton FavoriteButton;
    public Button ShareButton;
    public Button PromoVideoButton;
    public GameObject LoadingIndicator;
    public GameObject RefreshButton;

    public GameObject OrderButton;

    public GameObject GridContent;
    public GameObject GridTitle;
    public GameObject MaterialTileSizePrefab;

    public GameObject RequestInformationDialogParent;
    public GameObject RequestInformationDialogPrefab;

    public GameObject RequestSampleButton;

    /// <summary>
    /// Set on activation and read by every handler and image callback; it is cleared on resign only
    /// when the product has a hero image.
    /// </summary>
    protected Product currentProduct;

    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillResignActiveView(transitionDirection);
        // Pairs with the += in WillBecomeActiveView; without it each activation would add another
        // handler, and one toggle would then save the favorite several times.
        FavoriteButton.OnFavoriteButtonChanged -= HandleFavoriteStateChanged;

        // The product reference is dropped only inside this branch, so a product without a hero
        // image stays referenced after resign.
        if (currentProduct != null && currentProduct.HeroImage != null)
        {
            currentProduct.HeroImage.UnloadImage();
            currentProduct = null;
        }

        // Resetting the sprite stops the next product from briefly showing this image while its
        // own image is still loading.
        MaterialImage.sprite = Singleton<ProjectEditor>.Instance.DefaultNullSprite;
    }

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        // There is no null check, so a product must be selected before this view activates.
        currentProduct = Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct;
        Title.text = currentProduct.FriendlyName.ToUpper();
        Brand.text = currentProduct.GetBrandFriendlyName();
        Description.text = currentProduct.Description;


        VideoItem video = currentProduct.GetBrandVideo();
        PromoVideoButton.gameObject.SetActive(video != null);

        if (!string.IsNullOrEmpty(currentProduct.GetRequestInfo()))
        {
            RequestSampleButton.SetActive(true);
        }
        else
        {
            RequestSampleButton.SetActive(false);
        }

        // The image loads asynchronously; the favorite state and the table below are set up while
        // it is still pending.
        RefreshMaterialImage();
        // The state is assigned before the handler is attached, so if assigning IsFavorited raises
        // OnFavoriteButtonChanged, this initial sync is not written back to the library.
        FavoriteButton.IsFavorited = Singleton<GenieDataLibrary>.Instance.IsFavoriteProduct(currentProduct.Id);
        FavoriteButton.OnFavoriteButtonChanged += HandleFavoriteStateChanged;

        GenericVariationTableLayout();

        // Track product detail view
        AnalyticsEngine.ProductEvent("Product Details Viewed", currentProduct);
    }

    /// <summary>
    /// Builds the variations table. Columns come from the detail set for the product's category,
    /// sorted by Order. Rows come from each variation's CategoryDetails. The grid stays hidden
    /// unless at least one data row is created.
    /// </summary>
    private void GenericVariationTableLayout()
    {
        // The grid is hidden first, so every early return below leaves it hidden.
        GridContent.SetActive(false);
        GridTitle.SetActive(false);
        // The loop runs backwards because detaching a child shifts the indices of later children.
        // SetParent(null) takes effect at once, while Destroy is deferred to the end of the frame,
        // so the childCount check at the end counts only the rows added now.
        for (int i = GridContent.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = GridContent.transform.GetChild(i);
            // IsChildOf is true when the header is this child or lies beneath it, so the header
            // row is kept while all old rows are removed.
            if (VariationsTableHeader.transform.IsChildOf(child))
                continue;
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        string category;
        RoomObjectDefinition roomObject = currentProduct as RoomObjectDefinition;
        SurfaceTreatment surface = currentProduct as SurfaceTreatment;
        if (surface != null)
        {
            // Both null and empty variation lists end the layout with the grid hidden.
            if (surface.Variations == null || surface.Variations.Count < 1)
            {
                // No geometry data - can't display grid.
                return;
            }
            category = surface.Category;
        }
        else if (roomObject != null)
        {
            if (roomObject.Variations == null || roomObject.Variations.Count < 1)
            {
                // No geometry data - can't display grid.
                return;
            }
            category = roomObject.Category;
        }
        else
        {
            return;
        }
        // The category picks which detail definitions become columns; with no set for that
        // category there is no table.
        ProductDetailDefinitionSet detailConfig = Singleton<GenieDataLibrary>.Instance.GetProductDetailSet(category);
        if (detailConfig == null)
        {
            return;
        }
        // Example: with DetailWidth 40, 30 and null and a row width of 500, the widths are 200,
        // 150 and 0, because a null width counts as 0.
        var sortedDefinitions = detailConfig.DetailDefinitions.OrderBy(X => X.Order).ToList();
        var widths = sortedDefinitions.Select(X => (X.DetailWidth ?? 0) * RowWidthForPercentageCalculation / 100).ToList();
        var labels = sortedDefinitions.Select(X => X.DetailLabel).ToList();
        VariationsTableHeader.SetCellContents(labels);
        VariationsTableHeader.SetColumnWidths(widths);

        if (surface != null)
        {
            foreach (var geometry in surface.Variations)
            {
                CreateVariationRow(labels, widths, geometry.CategoryDetails);
            }            
        }
        else
        {
            if (roomObject == null)
            {
                return;
            }
            foreach (var geometry in roomObject.Variations)
            {
                CreateVariationRow(labels, widths, geometry.CategoryDetails);
            }
        }
        // The header counts as one child, so two or more children means at least one variation
        // produced a row. A header alone gives 1, and the grid stays hidden.
        if (GridContent.transform.childCount >= 2)
        {
            GridContent.SetActive(true);
            GridTitle.SetActive(true);
        }
    }

    /// <summary>
    /// For each column label, takes the Data of the first detail whose Name equals that label
    /// exactly. Labels with no match add no cell, so a row can have fewer cells than the header.
    /// For example, with labels Size, Finish and Color and details only for Size and Color, the row
    /// holds two cells.
    /// </summary>
    private void CreateVariationRow(IEnumerable<string> Labels, List<float> Widths, List<ProductVariationEntry> CategoryDetails)
    {
        var genericRow = Labels
            .Select(Label => CategoryDetails.FirstOrDefault(X => X.Name == Label))
            .Where(CategoryDetail => CategoryDetail != null)
            .Select(ProductVariationEntry => ProductVariationEntry.Data).ToList();

        // A variation with no matching detail creates no row, so it does not count toward the
        // childCount check in the layout.
        if (genericRow.Count < 1)
        {
            return;
        }

        // Create a row per geometry
        GameObject go = Instantiate(MaterialTileSizePrefab) as GameObject;
        // SetParent keeps the world position by default, which can change local scale and offset;
        // the three resets below give the row the grid's own scale and origin.
        go.transform.SetParent(GridContent.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        var resizeableTextTableRow = go.GetComponent<ResizeableTextTableRow>();
        resizeableTextTableRow.SetColumnWidths(Widths);
        resizeableTextTableRow.SetCellContents(genericRow);
    }

    /// <summary>
    /// Joins the friendly names of the product's substance configs with "/", so configs named A and
    /// B give "A/B"; a product with no configs gives "-".
    /// </summary>
    string GetFinishString()
    {
        if (currentProduct.HasSubstanceConfigs())
        {
            string result = string.Empty;
            for (int i = 0; i < currentProduct.SubstanceConfigIds.Count; ++i)
            {
                SubstanceConfig config = Singleton<GenieDataLibrary>.Instance.GetSubstanceConfig(currentProduct.SubstanceConfigIds[i]);
                result += config.UserFriendlyName;
                if (i < currentProduct.SubstanceConfigIds.Count - 1)
                    result += "/";
            }
            return result;
        }
        else
        {
            return "-";
        }
    }

    /// <summary>
    /// Shows the loading indicator and hides the refresh and order buttons until the load callback
    /// runs. A null texture brings back the refresh button so the load can be retried. The order
    /// button appears only after the callback, and only when the product has a non-empty purchase
    /// URL.
    /// </summary>
    protected void RefreshMaterialImage()
    {
        LoadingIndicator.SetActive(true);
        RefreshButton.SetActive(false);
        OrderButton.SetActive(false);

        currentProduct.HeroImage.LoadImage((Texture2D imageTexture) =>
        {
            // Unity's overloaded == returns true once the component has been destroyed, so a late
            // callback does not touch destroyed UI.
            if (this == null)
                return;

            if (LoadingIndicator != null)
                LoadingIndicator.SetActive(false);

            if (MaterialImage != null && imageTexture != null)
            {
                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                MaterialImage.sprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), Vector2.zero);
            }
            else
            {
                if (RefreshButton != null)
                    RefreshButton.SetActive(true);
            }

            // currentProduct can be cleared by WillResignActiveView while the image is loading.
            if (currentProduct != null)
            {
                if (!String.IsNullOrEmpty(currentProduct.PurchaseUrl))
                    OrderButton.SetActive(true);
            }
        });
    }

    public void OrderButtonClicked()
    {
        Application.OpenURL(currentProduct.PurchaseUrl);

        // Track product order button pressed.
        AnalyticsEngine.ProductEvent("Product Order Button Pressed", currentProduct, true, null);
        // Also send standard interface tracking
        AnalyticsEngine.ControlTouchedEvent("Product Details Order Button");
    }

    public void VideoButtonClicked()
    {
        VideoItem video = currentProduct.GetBrandVideo();
        // The whole chain down to a non-empty URL must exist; otherwise nothing plays and no
        // analytics event is sent.
        if (video != null && video.Video != null && !string.IsNullOrEmpty(video.Video.Url))
        {
            // Track video_viewed event            
            AnalyticsEngine.CustomEvent("Video Viewed",
                                  new Dictionary<string, object>()
                                      {
                                          {"brand", Brand.text},
                                          {"name", video.Name}
                                      });
            // Also send standard interface tracking
            AnalyticsEngine.ControlTouchedEvent("Product Details Video Button");

            Handheld.PlayFullScreenMovie(video.Video.Url, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }
    }

    /// <summary>
    /// Saves the button's new favorite state; toggles that arrive after the product was cleared on
    /// resign are ignored.
    /// </summary>
    private void HandleFavoriteStateChanged(bool isFavorite)
    {
        if (currentProduct == null)
            return;

        Singleton<GenieDataLibrary>.Instance.SetFavoriteProduct(currentProduct, isFavorite);

        // Also send standard interface tracking
        AnalyticsEngine.ControlTouchedEvent("Product Details Favorite Button");

    }

    public override void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidResignActiveView(transitionDirection);
    }

    /// <summary>
    /// Builds a share message and shares the hero image, with the brand logo stamped on it when the
    /// brand has one. For example, FriendlyName "Oak" with an empty brand name gives "Here is an
    /// awesome material, Oak!", because the ", from …" part is added only when a brand name exists.
    /// </summary>
    public void ShareButtonPressed()
    {
        if (currentProduct == null)
        {
            return;
        }

        // The local path is read before loading and is used only in the unbranded case.
        string localTreatmentPath = currentProduct.HeroImage.LoadableImageTextureFilePath();
        string productMessage = "Here is an awesome material, " + currentProduct.FriendlyName +
                                    (String.IsNullOrEmpty(currentProduct.GetBrandFriendlyName())
                                         ? String.Empty
                                         : ", from " + currentProduct.GetBrandFriendlyName()) + "!";

        // Try to overlay with brand watermark
        currentProduct.HeroImage.LoadImage((Texture2D imageTexture) =>
        {
            // Use Brand Logo to indicate branded product share
            const string watermarkedFileName = "WatermarkMaterialShareMaterialImage.jpg";
            // In the branded case, the logo loads asynchronously, AddBrandMark writes the
            // watermarked image under watermarkedFileName, and that file is shared from
            // persistentDataPath. When the logo texture is null nothing is shared, but the logo is
            // still unloaded.
            Brand brand = currentProduct.GetBrand();
            if (brand != null && brand.Logo != null)
            {
                // Load the Brand Logo from single source
                brand.Logo.LoadImage(
                    (Texture2D logoTexture) =>
                    {
                        if (logoTexture != null)
                        {
                            imageTexture.AddBrandMark(logoTexture, watermarkedFileName);
                            NativeShare.Share(productMessage, Path.Combine(Application.persistentDataPath, watermarkedFileName), String.Empty, "Cool Product");
                        }
                        brand.Logo.UnloadImage();
                    });
            }
            else
            {
                // Just send with original image
                NativeShare.Share(productMessage, localTreatmentPath, String.Empty, "Cool Product");
            }

            // Track Product Shared
            Dictionary<string, object> extra = new Dictionary<string, object>()
                                                   {
                                                       {"type", "Product"},
                                                       {"source", "Product Details"}
                                                   };
            // These events fire in the hero-image callback for both branches. In the branded
            // branch they can fire before the logo has loaded and the share has happened.
            AnalyticsEngine.ProductEvent("Shared", currentProduct, true, extra);

            // Also send standard interface tracking
            AnalyticsEngine.ControlTouchedEvent("Product Details Share Button");
        });
    }

    /// <summary>
    /// Creates a request-information dialog under its parent and passes it the current product.
    /// </summary>
    public void RequestSampleButtonPressed()
    {
        GameObject go = Instantiate(RequestInformationDialogPrefab) as GameObject;
        go.transform.SetParent(RequestInformationDialogParent.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        RectTransform rt = go.GetComponent<RectTransform>();
        // Zero offsets make the dialog's rect match its anchor area, so with stretched anchors it
        // fills the parent.
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;

        RequestInformationDialog requestDialog = go.GetComponent<RequestInformationDialog>();
        requestDialog.RequestInfo(currentProduct);
    }
}
