/*
 * Holds the five column header texts of the tile table. The first call to either public method
 * records the texts set in the inspector, so DefaultColumnHeaders can restore them after
 * SetColumnHeaders has replaced them.
 */
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class MaterialTileSizeHeader : MonoBehaviour
{
    public Text SizeColumnHeader;
    public Text FinishColumnHeader;
    public Text ColorColumnHeader;
    public Text UseColumnHeader;
    public Text SuitabilityColumnHeader;

    protected string defaultSizeText;
    protected string defaultFinishText;
    protected string defaultColorText;
    protected string defaultUseTest;
    protected string defaultSuitabilityText;
    /// <summary>
    /// Lets the snapshot happen only once. Both public methods call EnsureDefaultsRecorded before
    /// writing, because a snapshot taken after SetColumnHeaders would record the replaced texts
    /// instead of the originals.
    /// </summary>
    protected bool defaultsCaptured = false;

    private void EnsureDefaultsRecorded()
    {
        if (!defaultsCaptured)
        {
            defaultSizeText = SizeColumnHeader.text;
            defaultFinishText = FinishColumnHeader.text;
            defaultColorText = ColorColumnHeader.text;
            defaultUseTest = UseColumnHeader.text;
	        defaultSuitabilityText = SuitabilityColumnHeader.text;
            defaultsCaptured = true;
        }
    }

    /// <summary>
    /// c1 to c5 fill the Size, Finish, Color, Use and Suitability headers, in that order.
    /// </summary>
    public void SetColumnHeaders(string c1, string c2, string c3, string c4, string c5)
    {
        EnsureDefaultsRecorded();
        SizeColumnHeader.text = c1;
        FinishColumnHeader.text = c2;
        ColorColumnHeader.text = c3;
        UseColumnHeader.text = c4;
	    SuitabilityColumnHeader.text = c5;
    }

    public void DefaultColumnHeaders()
    {
        EnsureDefaultsRecorded();
        SizeColumnHeader.text = defaultSizeText;
        FinishColumnHeader.text = defaultFinishText;
        ColorColumnHeader.text = defaultColorText;
        UseColumnHeader.text = defaultUseTest;
	    SuitabilityColumnHeader.text = defaultSuitabilityText;
    }
}
