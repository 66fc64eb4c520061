// One page of a paged server result.
public interface IDataPage
{
	int GetPageSize();

	int GetPageNumber();

	int GetTotalItems();

	int GetLastPage();
}
