// The library of all the app's data sets (a marker: nothing calls through it).
public interface IDataLibrary
{
}
