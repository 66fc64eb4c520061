/*
 * Deletes a design inspiration by calling Delete on the item.
 */
using IO.Swagger.Model;
    
public class DesignInspirationDeletionHandler : IDataSetItemDeletionHandler<DesignInspiration> {

	public void Delete(DesignInspiration item) {
		item.Delete ();
	}

}
