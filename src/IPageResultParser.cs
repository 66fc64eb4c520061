// Reads a page of objects and its paging data out of a server result.
public interface IPageResultParser<T, U> : IListResultParser<T, U>
{
	int GetPageSize(U source);

	int GetPageNumber(U source);

	int GetTotalItems(U source);

	int GetLastPage(U source);
}
