using IO.Swagger.Model;

// A data set whose entries the client adds and removes (a marker: nothing calls through it).
public interface IModifiableDataSet<T> where T : ServerObject
{
}
