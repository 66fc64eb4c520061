// Placeholder: the namespace IO.Swagger.Api is imported by the app but none of its types are used.
namespace IO.Swagger.Api {
  internal static class NamespacePlaceholder {
  }
}
