using IO.Swagger.Model;

/// <summary>
/// Handles deletion of assets for a Brand.
/// </summary>
public class BrandDeletionHandler : IDataSetItemDeletionHandler<Brand>
{
	// Standard default constructor.
	public BrandDeletionHandler()
	{
		
	}
	
	// Handles deletion of client side resources when a Brand is deleted server side.
	public void Delete(Brand item)
	{
		// The brand model's own Delete releases its client side resources.
		item.Delete();
	}
}
