/*
 * Caches a SubstanceConfig's icon bitmap image ahead of use, skipping null items and configs
 * without an icon.
 */
using UnityEngine;
using IO.Swagger.Model;

public class SubstanceConfigItemPreloader : IDataSetItemPreloader< SubstanceConfig > {

    public void Preload(SubstanceConfig item)
    {
        if (item != null && item.IconBitmap != null)
        {
            item.IconBitmap.EnsureImageCached(null);
        }
    }
}
