/*
 * Caches a Product's hero image thumbnail ahead of use, skipping null items and products without a
 * hero image.
 */
using UnityEngine;
using IO.Swagger.Model;

public class ProductItemPreloader : IDataSetItemPreloader< Product > {

    public void Preload(Product item)
    {
        if (item != null && item.HeroImage != null)
        {
            item.HeroImage.EnsureThumbnailCached(null);
        }
    }
}
