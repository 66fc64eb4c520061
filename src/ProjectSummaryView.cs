/*
 * Summary screen for the current project. It shows the project's name and room image and a grid of
 * buttons for the products the project uses; each button opens the product detail view or toggles
 * a favorite. The buttons are rebuilt on each activation, and a repeating delayed call then
 * refreshes their thumbnails one per tick. Button events are subscribed in WillBecomeActiveView
 * and removed in WillResignActiveView, which also releases the room image. Share builds a
 * watermarked image and logs one analytics event per distinct product.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IO.Swagger.Model;
using System.IO;
using System.Linq;

public class ProjectSummaryView : StayInPlaceViewController
{
    public Text HeaderTitle;
    public Image ProjectImage;
    public Text Title;
    public Text Description;
    public GameObject MaterialBrowserButtonGrid;
    public GameObject MaterialBrowserButtonPrefab;

    public GameObject MaterialDetailViewPrefab;
    public GameObject DefaultProjectViewPrefab;

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        Title.text = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.Name;
        HeaderTitle.text = Title.text.ToUpper();
        Description.text = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.Name;

        Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultRoomCompositeImage((Texture2D roomTexture) =>
        {
            // The composite image arrives through a callback and becomes a full-texture sprite
            // with its pivot at the bottom-left corner.
            ProjectImage.sprite = Sprite.Create(roomTexture, new Rect(0f, 0f, roomTexture.width, roomTexture.height), Vector2.zero);
        });

        CreateMaterialButtons();

        // Static events, removed in WillResignActiveView, so each activation paired with a resign
        // adds exactly one handler pair.
        MaterialBrowserButton.OnMaterialSelected += MaterialSelected;
        MaterialBrowserButton.OnMaterialFavorited += MaterialFavorited;
    }

    private void CreateMaterialButtons()
    {
        // Clears buttons from the previous activation, so repeated activations do not stack
        // duplicates.
        DestroyMaterialButtons();

        List<Product> products = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.GetProducts();

        List<MaterialBrowserButton> materialBrowserButtons = new List<MaterialBrowserButton>();

        foreach (Product product in products)
        {
            // Null entries and the null-treatment placeholder get no button.
            if (product == null || GenieDataLibrary.IsNullTreatment(product))
            {
                continue;
            }

            GameObject materialObject = (GameObject)GameObject.Instantiate(MaterialBrowserButtonPrefab);
            Product surfaceTreatment = product;

            MaterialBrowserButton materialBrowserButton = materialObject.GetComponent<MaterialBrowserButton>();

            materialObject.transform.SetParent(MaterialBrowserButtonGrid.transform);
            // Reset after parenting so the prefab takes the grid's scale and origin.
            materialObject.transform.localScale = Vector3.one;
            materialObject.transform.localPosition = Vector3.zero;
            materialObject.transform.localRotation = Quaternion.identity;

            materialBrowserButton.AssignedProduct = surfaceTreatment;
            materialBrowserButton.RefreshThumbnailImage();

            // Favorite state is read from the library when each button is built, so it reflects
            // favorites changed elsewhere.
            materialBrowserButton.favoriteButton.IsFavorited = Singleton<GenieDataLibrary>.Instance.IsFavoriteProduct(surfaceTreatment.Id);
            materialBrowserButtons.Add(materialBrowserButton);
        }

        // Repeats once per created button, 0.025 s apart. Each tick refreshes the first remaining
        // button's thumbnail and drops it from the list; with three buttons, the ticks refresh
        // buttons 1, 2 and then 3.
        LeanTween.delayedCall(gameObject, 0.025f, () =>
        {
            // Unity's overloaded null check stops the work once this view has been destroyed.
            if (this != null)
            {
                MaterialBrowserButton first = materialBrowserButtons.FirstOrDefault();
                if (first != null)
                {
                    first.RefreshThumbnailImage();
                }

                if (materialBrowserButtons.Count > 0)
                {
                    materialBrowserButtons.RemoveAt(0);
                }
            }
        }).setRepeat(materialBrowserButtons.Count);
    }

    private void DestroyMaterialButtons()
    {
        // Cancels the pending thumbnail ticks first, since they hold references to the buttons
        // destroyed below.
        LeanTween.cancel(gameObject);

        foreach (Transform child in MaterialBrowserButtonGrid.transform)
        {
            MaterialBrowserButton mbb = child.GetComponent<MaterialBrowserButton>();
            if (mbb != null)
            {
                // Each button's thumbnail is unloaded before its object is destroyed.
                mbb.AssignedProduct.HeroImage.UnloadThumbnail();
            }
            Destroy(child.gameObject);
        }
    }

    public override void DidBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidBecomeActiveView(transitionDirection);
     }

    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        // Stops input on the way out, so no button can be pressed during the transition.
        MyCanvasGroup.blocksRaycasts = false;

        // The placeholder sprite is set before the room image is unloaded.
        ProjectImage.sprite = Singleton<ProjectEditor>.Instance.DefaultNullSprite;
        Singleton<ProjectEditor>.Instance.Projects.CurrentProject?.UnloadDefaultRoomImage();

        MaterialBrowserButton.OnMaterialSelected -= MaterialSelected;
        MaterialBrowserButton.OnMaterialFavorited -= MaterialFavorited;
    }

    void MaterialSelected(Product surfaceTreatment, MaterialBrowserButton materialBrowserButton)
    {
        Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct = surfaceTreatment;

        TransitionToNewView(MaterialDetailViewPrefab);
    }

    void MaterialFavorited(Product surfaceTreatment, bool isFavorite)
    {
        Singleton<GenieDataLibrary>.Instance.SetFavoriteProduct(surfaceTreatment, isFavorite);
    }

    public void ProjectButtonPressed()
    {
        DestroyMaterialButtons();

        TransitionToNewViewAndDie(DefaultProjectViewPrefab);
    }

    public void DeleteButtonPressed()
    {
        string title = "Delete Project?";
        string okayString = "Delete";

        Singleton<ApplicationModel>.Instance.ShowAlert(title, okayString, () =>
        {
            // Deletes by the current project id, then returns to the previous view.
            Singleton<ProjectEditor>.Instance.Projects.Delete(Singleton<ProjectEditor>.Instance.Projects.CurrentProjectId);
            TransitionBack();
        }, "Cancel", () => { });

        AnalyticsEngine.ControlTouchedEvent("Project Summary Delete Button");
    }

    public void ShareButtonPressed()
    {

        Project p = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
        ImageItem image = null;
        // Uses the composite image when its file exists on disk, otherwise the default view's
        // photo.
        if (p.DefaultView().CompositeImage != null && p.DefaultView().CompositeImage.ImageTextureFileExists())
        {
            image = p.DefaultView().CompositeImage;
        }
        else
        {
            image = p.DefaultView().Photo.Image;
        }

        if (image != null)
        {
            image.LoadImage((Texture2D imageTexture) =>
            {
                // The brand mark is written to a file under persistentDataPath, and the share call
                // reads the same file name.
                TextureExtensions.AddBrandMark(imageTexture, Singleton<ProjectEditor>.Instance.DefaultAppLogoTexture, "WatermarkMaterialShareProjectImage.jpg");

                NativeShare.Share("Check out my home design project - " + p.Name + " that I made!",
                                  Path.Combine(Application.persistentDataPath, "WatermarkMaterialShareProjectImage.jpg"),
                                  "",
                                  "Cool Project");

                AnalyticsEngine.ControlTouchedEvent("Project Summary Share Button");

                List<Product> products = p.GetProducts(true);
                List<string> productIds = new List<string>();

                foreach (Product product in products)
                {
                    // A product used more than once is logged once, keyed by Id.
                    if (productIds.Contains(product.Id))
                    {
                        continue;
                    }

                    productIds.Add(product.Id);
                    Dictionary<string, object> dict = new Dictionary<string, object> { { "type", "Project" }, { "source", "Project Summary" } };
                    AnalyticsEngine.ProductEvent("Shared", product, true, dict);
                }
            });
        }
    }
}
