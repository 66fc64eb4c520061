// Preloads the assets of a new data set item.
public interface IDataSetItemPreloader<T>
{
	void Preload(T item);
}
