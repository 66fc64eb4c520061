// Reads a single object out of a server result.
public interface IObjectResultParser<T, U>
{
	T GetDataObject(U source);
}
