/*
 * Switches the toolbar's grid button between usable with white text and disabled with gray text.
 */
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class MainToolbarView : ViewComponent
{
    public Button GridButton;
    public Text GridButtonText;

    public void HideGridButton()
    {
        GridButton.interactable = false;
        GridButtonText.color = Color.gray;
    }

    public void ShowGridButton()
    {
        GridButton.interactable = true;
        GridButtonText.color = Color.white;
    }
}
