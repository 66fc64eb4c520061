// Placeholder: the namespace IO.Swagger.Model.Extensions is imported by the app but none of its types are used.
namespace IO.Swagger.Model.Extensions {
  internal static class NamespacePlaceholder {
  }
}
