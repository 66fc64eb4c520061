/*
 * Caches a SurfaceTreatment's hero image thumbnail ahead of use, skipping null items and
 * treatments without a hero image.
 */
using UnityEngine;
using IO.Swagger.Model;

public class SurfaceTreatmentItemPreloader : IDataSetItemPreloader< SurfaceTreatment > {

    public void Preload(SurfaceTreatment item)
    {
        if (item != null && item.HeroImage != null)
        {
            item.HeroImage.EnsureThumbnailCached(null);
        }
    }
}
