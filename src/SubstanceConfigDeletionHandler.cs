/*
 * Deletion handler for SubstanceConfig items that calls each item's own Delete().
 */
using UnityEngine;
using IO.Swagger.Model;

public class SubstanceConfigDeletionHandler : IDataSetItemDeletionHandler<SubstanceConfig> {

    public void Delete(SubstanceConfig item)
    {
        item.Delete();
    }
}
