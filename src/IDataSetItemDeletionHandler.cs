// Removes the client side resources of a data set item deleted or replaced on the server.
public interface IDataSetItemDeletionHandler<T>
{
	void Delete(T item);
}
