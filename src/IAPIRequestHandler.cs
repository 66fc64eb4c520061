// A request to the Genie API and its result.
public interface IAPIRequestHandler<T>
{
	T Result { get; }
}
