/*
 * Shows one project as a tile with its image and name, raises select and submenu events, and
 * shares the project's image. Setting ProjectId to a new value triggers RefreshDisplay.
 * RefreshDisplay looks the project up and asks it, asynchronously, for either its default room
 * image or its default thumbnail. The callback applies the texture, and for room images it resizes
 * the tile's height after the frame ends. Unload drops the texture reference before asking the
 * project to unload its thumbnail. Sharing watermarks the best available image, hands it to the
 * native share sheet and logs one analytics event per distinct product.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;
using ImageItem = IO.Swagger.Model.ImageItem;
using System.IO;

public class ProjectSelectButton : MonoBehaviour
{
	/// <summary>
	/// Only written through ProjectId, so every real change to the id refreshes the display.
	/// </summary>
	private string projectId;
	internal ProjectsView ProjectsView;

    public delegate void ProjectSelectedDelegate(ProjectSelectButton projectSelectButton, string projectId);
    public event ProjectSelectedDelegate OnProjectSelected;

    public delegate void ProjectSelectButtonSubmenuToggleDelegate(ProjectSelectButton projectSelectButton, string projectId);
    /// <summary>
    /// Declared with ProjectSelectedDelegate, so handlers take the same signature as
    /// OnProjectSelected.
    /// </summary>
    public event ProjectSelectedDelegate ProjectSelectButtonSubmenuToggle;

    public GameObject SubControlsContainer;

    /// <summary>
    /// Cache-able the Project Select Button on last touch of a project button.
    /// </summary>
    public Transform ProjectSelectButtonSubmenuParent;

    public Text ProjectNameText;

    /// <summary>
    /// Use this to anchor Project Help control with share button.
    /// </summary>
    public RectTransform HelpShareRectTransformTarget;

    public RawImage projectButtonImage;

    public GameObject ShareButton;
    public GameObject SubmenuButton;

    public bool showControls = true;

    private Button selectButton;
    /// <summary>
    /// Read only when RefreshDisplay runs. It must be set before ProjectId is assigned, or
    /// RefreshDisplay must be called again, for the change to take effect.
    /// </summary>
    internal bool UseRoomImage = false;
    public Button SelectButton
    {
        get
        {
            // Looked up lazily on the image's GameObject and cached once found.
            if (selectButton == null)
            {
                selectButton = projectButtonImage.gameObject.GetComponent<Button>();
            }
            return selectButton;
        }
    }

    public string ProjectId
    {
        get
        {
            return this.projectId;
        }
        set
        {
            // Assigning the same id again does nothing. To reload the same project, call
            // RefreshDisplay directly.
            if (this.projectId != value)
            {
                this.projectId = value;
                RefreshDisplay();
            }
        }
    }

    //
    // Public Interface
    //

    public virtual void RefreshDisplay(float defaultAlpha = 1f)
    {
        var proj = Singleton<ProjectEditor>.Instance.Projects.GetProject(projectId);
        if (proj != null)
        {
            // Both loader methods take a Texture2D callback, so one call site serves either image
            // source.
            Action<Action<Texture2D>> thumbnailLoader = UseRoomImage ? new Action<Action<Texture2D>>(proj.DefaultRoomImage) : new Action<Action<Texture2D>>(proj.DefaultThumbnail);
            thumbnailLoader((Texture2D texture) =>
            {
                //Hack!: The project can be destroyed before this texture is loaded in, but after it's requested.
                //Guard against this by making sure this script is still alive (another reference to the project
                //might free this texture now that it won't be used.
                if (texture != null && this != null)
                {
                    // Color is a struct, so it is copied, its alpha is set and it is written back.
                    // The alpha is only applied once a texture actually arrives.
                    var tmpColor = this.projectButtonImage.color;
                    tmpColor.a = defaultAlpha;
                    this.projectButtonImage.color = tmpColor;
                    this.projectButtonImage.texture = texture;
                    if (UseRoomImage)
                    {
                        // Started on the ApplicationModel singleton, so the coroutine does not
                        // depend on this button's GameObject being active.
                        Singleton<ApplicationModel>.Instance.StartCoroutine(SetImageHeight());
                    }
                }
                else if(this == null)
                {
                    //Free the texture as it isn't in use anymore. This can happen if a rapid request to projects
                    //pages prior to them loading.
                    proj.UnloadDefaultThumbnail();
                }
            });

            // The name is set straight away, while the image may arrive later through the
            // callback.
            this.ProjectNameText.text = proj.Name;
        }
        else
        {
            // For an unknown or null id, the name is blanked and any previous texture is left in
            // place.
            this.ProjectNameText.text = string.Empty;
        }
    }

    IEnumerator SetImageHeight()
    {
        // Waiting until the end of the frame lets the rect's width reflect the current layout
        // before it is used.
        yield return new WaitForEndOfFrame();
        Texture Texture = projectButtonImage.texture;
        // Keeps the texture's aspect ratio at the rect's width. For example, an 800×600 texture in
        // a 400-wide rect gives a height of 600 × 400 / 800 = 300.
        float Height = Texture.height * projectButtonImage.rectTransform.rect.width / Texture.width;
        projectButtonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);

    }

    public bool ShowControls
    {
        get
        {
            return showControls;
        }
        set
        {
            showControls = value;
            ShareButton.SetActive(showControls);
            // This reads back through the getter, so it uses the same value just stored in
            // showControls.
            SubmenuButton.SetActive(ShowControls);
        }
    }

    public void TogglePopdownMenu()
    {
        // The analytics event is logged only when something is subscribed to the toggle.
        if(this.ProjectSelectButtonSubmenuToggle != null)
        {
            AnalyticsEngine.ControlTouchedEvent("Project Select Button Submenu", null);
            this.ProjectSelectButtonSubmenuToggle(this, this.ProjectId);
        }
    }

    public void Select()
    {
        if(this.OnProjectSelected != null)
        {
            this.OnProjectSelected(this, this.projectId);
        }
    }

    public void Unload()
    {
        //Remove reference to avoid error about destroying texture.
        projectButtonImage.texture = null;
        // The project is looked up again by id. With no matching project, only the texture
        // reference is cleared.
        var proj = Singleton<ProjectEditor>.Instance.Projects.GetProject(ProjectId);
        if(proj != null)
        {
            proj.UnloadDefaultThumbnail();
        }
    }

    public void ShareButtonPressed()
    {
        var proj = Singleton<ProjectEditor>.Instance.Projects.GetProject(ProjectId);

        ImageItem shareImage = null;
        // The composite image is preferred only when it is set and its texture file exists.
        // Otherwise the default view's photo image is used.
        if (proj.DefaultView().CompositeImage != null && proj.DefaultView().CompositeImage.ImageTextureFileExists())
        {
            shareImage = proj.DefaultView().CompositeImage;
        }
        else
        {
            shareImage = proj.DefaultView().Photo.Image;
        }

        if (shareImage != null)
        {
            shareImage.LoadImage((imageTexture) =>
            {
                // The watermark is given this file name, and the share path below joins the same
                // name to persistentDataPath, so the two names must match.
                imageTexture.AddBrandMark(Singleton<ProjectEditor>.Instance.DefaultAppLogoTexture, "WatermarkShareProjectImage.jpg");
                NativeShare.Share("Check out my home design project - " + proj.Name + " that I made!", 
                    Path.Combine(  Application.persistentDataPath, "WatermarkShareProjectImage.jpg"), string.Empty, "Cool Project");

                AnalyticsEngine.ControlTouchedEvent("Project Button Share Button", null);
                List<Product> productsAddedToCart = proj.GetProducts(true, false, null);
                List<string> sharedSKUIds = new List<string>();
                foreach(var product in productsAddedToCart)
                {
                    // Events are de-duplicated by product id. For example, products A, A and B log
                    // two "Shared" events, one each for A and B.
                    if (sharedSKUIds.Contains(product.Id))
                    {
                        continue;
                    }
                    sharedSKUIds.Add(product.Id);
                    var param = new Dictionary<string, object>()
                    {
                        { "type", "Project" },
                        { "source", "Project Button"}
                    };
                    AnalyticsEngine.ProductEvent("Shared", product, true, param);
                }
            }
            );
        }
    }
}
