/*
 * Fills the labels that describe a product selection: name, collection, brand and a size line in
 * inches, hiding any secondary label left empty. Sizes come from the surface treatment's piece
 * size or the room object's bounds. They are converted from centimetres and rounded to one
 * decimal.
 */
using System;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class ProductSelectionExtraInfo : MonoBehaviour
{

    public TruncatedText nameText;
    public TruncatedText subText1;
    public TruncatedText subText2;
    public TruncatedText subText3;

    /// <summary>
    /// Multiplying by this turns centimetres into inches; for example, 30.48 cm becomes 12.
    /// </summary>
    public const float CM_TO_INCH = 1f / 2.54f;

    private const int MAX_LENGTH_FOR_TEXT_FIELDS = 30;

    /// <summary>
    /// Caps every label at 30 characters once the component starts.
    /// </summary>
    void Start()
    {
        nameText.MaxLength = MAX_LENGTH_FOR_TEXT_FIELDS;
        subText1.MaxLength = MAX_LENGTH_FOR_TEXT_FIELDS;
        subText2.MaxLength = MAX_LENGTH_FOR_TEXT_FIELDS;
        subText3.MaxLength = MAX_LENGTH_FOR_TEXT_FIELDS;
    }


    /// <summary>
    /// Write-only. The value and its Product must be non-null, since both are read without checks.
    /// </summary>
    public ProductSelection AssignedProductSelection
    {
        /* This is one of the more important parts of this class, it essentially assigns data to each text element within the extra info section on the left
         * of all of the material tiles. If you want to modify or improve the way it is presented it needs to be done here.
         */
        set
        {
            Product product = value.Product;
            nameText.text = product.FriendlyName;
            subText2.text = product.GetCollection().FriendlyName;
            subText3.text = product.GetBrand().FriendlyName;
            // Blanks the collection when it matches the brand, so the same name is not shown
            // twice.
            if (subText3.text.Equals(subText2.text))
            {
                subText2.text = String.Empty;
            }
            IO.Swagger.Model.SurfaceTreatmentApplication surfaceTreatmentApplication = value as IO.Swagger.Model.SurfaceTreatmentApplication;
            IO.Swagger.Model.RoomObjectSelection roomObjectSelection = value as IO.Swagger.Model.RoomObjectSelection;

            if (surfaceTreatmentApplication != null)
            {
                // Missing sizes count as 0; for example, a width of 30.48 and a length of 60.96
                // give 12"X24".
                subText1.text = (roundDimension((surfaceTreatmentApplication.SurfaceTreatmentVariation.PieceSizeInCm.Width ?? 0) * CM_TO_INCH)) +
                    "\"X" + (roundDimension((surfaceTreatmentApplication.SurfaceTreatmentVariation.PieceSizeInCm.Length ?? 0) * CM_TO_INCH)) + "\"";
            }
            else if (roomObjectSelection != null)
            {
                if (roomObjectSelection.GeometryDefinition != null && roomObjectSelection.GeometryDefinition.BoundsInCm != null)
                {
                    // A Y bound that rounds to 0 is shown as two dimensions, X and Z. Any other
                    // value shows all three.
                    if (Math.Round(roomObjectSelection.GeometryDefinition.BoundsInCm.Y ?? 0) == 0)
                    {
                        subText1.text = (roundDimension((roomObjectSelection.GeometryDefinition.BoundsInCm.X ?? 0) * CM_TO_INCH)) +
                            "\"X" + (roundDimension((roomObjectSelection.GeometryDefinition.BoundsInCm.Z ?? 0) * CM_TO_INCH)) + "\"";

                    }
                    else
                    {
                        subText1.text = (roundDimension((roomObjectSelection.GeometryDefinition.BoundsInCm.X ?? 0) * CM_TO_INCH)) + "\"X" +
                            (roundDimension((roomObjectSelection.GeometryDefinition.BoundsInCm.Y ?? 0) * CM_TO_INCH)) +
                            "\"X" + (roundDimension((roomObjectSelection.GeometryDefinition.BoundsInCm.Z ?? 0) * CM_TO_INCH)) + "\"";
                    }
                }
                else
                {
                    subText1.text = String.Empty;
                }
            }
            else
            {
                subText1.text = String.Empty;
            }

            // The name label is never hidden. Only the three secondary labels are.
            SuppressIfEmpty(subText1);
            SuppressIfEmpty(subText2);
            SuppressIfEmpty(subText3);
        }
    }

    public void SuppressIfEmpty(Text textField)
    {
        textField.gameObject.SetActive(!String.IsNullOrEmpty(textField.text));
    }

    /// <summary>
    /// The float is widened to double and rounded to one decimal; for example, 11.81 becomes 11.8.
    /// </summary>
    private double roundDimension(float dimension)
    {
        return Math.Round(dimension, 1);
    }
}
