using System;
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class InspirationCard : MonoBehaviour
{
    public delegate void InspirationSelectedDelegate(DesignInspiration inspirationSelected);
    
    public static System.Action<DesignInspiration, bool> OnDesignFavorited;
    
    /// <summary>
    /// Use this for subscribing the a card css button selection
    /// </summary>
    public static event InspirationSelectedDelegate OnInspirationSelected;
    
    /// <summary>
    /// UI element that displays the thumbnail image of the inspiration
    /// </summary>
    public RawImage ThumbnailImage;
    
    /// <summary>
    /// AspectRatioFitter for the thumbnail image
    /// </summary>
    public RawImageAspectRatioFitter TextureImageAspectRatioFitter;
    
    /// <summary>
    /// UI element for displaying the title of an inspiration
    /// </summary>
    public Text TitleText;
    
    /// <summary>
    /// Favorite Button object
    /// </summary>
    public FavoriteButton FavoriteButton;
    
    /// <summary>
    /// Gameobject used for displaying that an image is NOT loaded
    /// </summary>
    public GameObject LoadingIndicator;

    /// <summary>
    /// Gameobject for displaying the refresh button
    /// </summary>
    public GameObject RefreshButton;

    /// <summary>
    /// DesignInspiration obj that was loaded
    /// </summary>
    private DesignInspiration designInspiration;

    public DesignInspiration DesignInspiration
    {
        get => designInspiration;
        set
        {
            // Assigning an inspiration equal to the current one does nothing, so its thumbnail is
            // not reloaded.
            if (designInspiration == null || (designInspiration != null && !designInspiration.Equals(value)))
            {
                designInspiration = value;
                if (designInspiration != null)
                {
                    FavoriteButton.Id = designInspiration.Id;
                    FavoriteButton.IsFavorited =
                        GenieDataLibrary.Instance.IsFavoriteInspiration(designInspiration.Id);

                    TitleText.text = designInspiration.Title;
                    // Renames the GameObject to the title.
                    name = designInspiration.Title;
                }
                RefreshThumbnailImage();
                
                // Turned back on here because DesignName turns it off.
                FavoriteButton.SetInteractive(true);
            }
        }
    }
    

    public string DesignName
    {
        get => TitleText.text;
        set
        {
            // Setting a plain name detaches the card: thumbnail unloaded, favorite cleared and
            // disabled.
            if (TitleText.text != value)
            {
                TitleText.text = value;
                if (DesignInspiration != null)
                {
                    // Unload reads designInspiration.Image, so it must run before the field is
                    // cleared.
                    Unload();
                    designInspiration = null;
                }

                FavoriteButton.IsFavorited = false;
                FavoriteButton.SetInteractive(false);
            }
        }
    }

    private void OnEnable()
    {
        // Indicators are reset each time the card is enabled.
        LoadingIndicator.SetActive(false);
        RefreshButton.SetActive(false);
        // This subscription lasts only while the card is enabled; the library subscription lasts
        // from Awake to OnDestroy, so it also applies while the card is disabled.
        FavoriteButton.OnFavoriteButtonChanged += DesignFavorited;
    }

    private void OnDisable()
    {
        FavoriteButton.OnFavoriteButtonChanged -= DesignFavorited;
    }

    private void DesignFavorited(bool isFavorite)
    {
        if (OnDesignFavorited != null)
            OnDesignFavorited(DesignInspiration, isFavorite);
    }

    private void Awake()
    {
        GenieDataLibrary.OnFavoriteDesignStateChanged += OnFavoriteDesignStateChanged;
    }

    private void OnDestroy()
    {
        GenieDataLibrary.OnFavoriteDesignStateChanged -= OnFavoriteDesignStateChanged;
    }

    private void OnFavoriteDesignStateChanged(DesignInspiration inspiration, bool isFavorite)
    {
        if (DesignInspiration == null)
        {
            return;
        }

        if (DesignInspiration.Equals(inspiration))
        {
            FavoriteButton.IsFavorited = isFavorite;
        }
    }

    /// <summary>
    /// Method to refresh the loaded and set the loaded image in the image UI element
    /// </summary>
    public void RefreshThumbnailImage()
    {
        // Unity's overloaded comparison makes this == null true once the object is destroyed.
        if ((this == null) || (designInspiration == null))
            return;

        LoadingIndicator.SetActive(true);
        RefreshButton.SetActive(false);
        ThumbnailImage.gameObject.SetActive(false);
        // Captured so a late callback for an earlier inspiration is ignored after the card is
        // reassigned.
        DesignInspiration designInspirationBeforeLoad = designInspiration;
        designInspiration.Image.LoadThumbnail(thumbnailTexture =>
        {
            // Also drops callbacks that arrive after the card has been destroyed.
            if ((this != null) && designInspirationBeforeLoad.Equals(designInspiration))
            {
                // On failure the loading indicator stays on and the refresh button is shown.
                if (thumbnailTexture == null)
                {
                    RefreshButton.SetActive(true);
                }
                else
                {
                    LoadingIndicator.SetActive(false);
                    ThumbnailImage.texture = thumbnailTexture;
                    TextureImageAspectRatioFitter.texture = thumbnailTexture;
                    ThumbnailImage.gameObject.SetActive(true);
                }
            }
        });
    }

    /// <summary>
    /// Method to unload the current image in the image UI element and unload the data
    /// in the DesignInspiration object
    /// </summary>
    private void Unload()
    {
        ThumbnailImage.texture = ProjectEditor.Instance.DefaultNullTexture;
        designInspiration.Image.UnloadThumbnail();
    }

    /// <summary>
    /// Method to be called when clicking the button on the Inspiration card
    /// </summary>
    public void InspirationButtonPressed()
    {
        // Nothing is raised when there are no subscribers or no inspiration.
        if (OnInspirationSelected != null)
        {
            if (DesignInspiration == null)
            {
                return;
            }

            OnInspirationSelected(DesignInspiration);
        }
    }

    public void ShareButtonPressed()
    {
        // Requires DesignInspiration to be set.
        ImageItem image = DesignInspiration.Image;
        if (image != null)
        {
            image.LoadImage(imageTexture =>
            {
                // This file name must match the one in the path passed to Share below.
                imageTexture.AddBrandMark(ProjectEditor.Instance.DefaultAppLogoTexture, "WatermarkShareDesignInspirationImage.jpg");
                NativeShare.Share("Check out this inspiring design I found  - " + DesignInspiration.Title + "!",
                    System.IO.Path.Combine(Application.persistentDataPath, "WatermarkShareDesignInspirationImage.jpg"), string.Empty, "Design Inspiration");

                AnalyticsEngine.CustomEvent("Shared", new Dictionary<string, object>
                {
                    {"name", designInspiration.Title},
                    {"type", "Design Inspiration"},
                    {"brand", designInspiration.GetBrandFriendlyName()},
                    {"source", "Design Inspiration Card"}
                });

                AnalyticsEngine.ControlTouchedEvent("Design Inspiration Card Share Button", null);
            });
        }
    }

	public void SetFavorite(bool isFavorite)
	{
        FavoriteButton.UpdateState(isFavorite);
	}
}
