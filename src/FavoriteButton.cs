/*
 * Toggles a favorite flag for the item named by Id and shows it with a sprite and colour. A press
 * flips the state and raises the static OnFavoriteStateChanged, then this button's own event;
 * UpdateState sets the state without raising either event.
 */
using UnityEngine;
using UnityEngine.UI;

public class FavoriteButton : MonoBehaviour
{
    public delegate void FavoriteButtonChanged(bool isFavorite);

    public delegate void FavoriteStateChanged(string id, bool isFavorite);

    private static Color FavoritedColor = new Color(252/255f, 32/255f, 36/255f);
    private static Color NotFavoritedColor = new Color(137/255f, 137/255f, 137/255f);

    /// <summary>
    /// Static, so subscribers hear presses from every FavoriteButton and tell them apart by id.
    /// </summary>
    public static event FavoriteStateChanged OnFavoriteStateChanged;

    public event FavoriteButtonChanged OnFavoriteButtonChanged;

    public Image ButtonImage;

    public Sprite FavoritedSprite;

    public Sprite NotFavoritedSprite;

    public Button LikeButton;

    public string Id;

    private bool isFavorited;

    public bool IsFavorited
    {
        get { return isFavorited; }
        // Every assignment refreshes the sprite and colour.
        set
        {
            isFavorited = value;
            UpdateButtonImageColor();
        }
    }

    public void FavoriteButtonPressed()
    {
        IsFavorited = !IsFavorited;
        if (OnFavoriteStateChanged != null)
        {
            OnFavoriteStateChanged(Id, IsFavorited);
        }
        if (OnFavoriteButtonChanged != null){
            OnFavoriteButtonChanged(IsFavorited);
        }
    }

    private void UpdateButtonImageColor()
    {
        ButtonImage.sprite = IsFavorited ? FavoritedSprite : NotFavoritedSprite;
        ButtonImage.color = IsFavorited ? FavoritedColor : NotFavoritedColor;
    }

    public void UpdateState(bool isFavorite)
    {
        IsFavorited = isFavorite;
        UpdateButtonImageColor();
    }

    public void SetInteractive(bool value)
    {
        LikeButton.interactable = value;
    }
}
