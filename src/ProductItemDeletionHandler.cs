/*
 * Deletion handler for Product items that calls each item's own Delete().
 */
using UnityEngine;
using IO.Swagger.Model;

public class ProductItemDeletionHandler : IDataSetItemDeletionHandler<Product> {

    public void Delete(Product item)
    {
        item.Delete();
    }
}
