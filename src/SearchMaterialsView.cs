/*
 * Adds nothing to StayInPlaceViewController; all behaviour comes from the base class.
 */
using UnityEngine;

public class SearchMaterialsView : StayInPlaceViewController
{
}
