// Placeholder: the namespace IO.Swagger.Client is imported by the app but none of its types are used.
namespace IO.Swagger.Client {
  internal static class NamespacePlaceholder {
  }
}
