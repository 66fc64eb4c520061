/*
 * Deletion handler for SurfaceTreatment items that calls each item's own Delete().
 */
using UnityEngine;
using IO.Swagger.Model;

public class SurfaceTreatmentItemDeletionHandler : IDataSetItemDeletionHandler<SurfaceTreatment> {

    public void Delete(SurfaceTreatment item)
    {
        item.Delete();
    }
}
