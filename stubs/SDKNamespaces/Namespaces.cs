// Placeholders for the namespaces of outside SDKs that game files import (`using PDOID;`,
// `using PDOIO;`, `using CYVERALoader;`) but of which they use no type. A namespace exists in the
// assembly only if it holds a type, so each holds one internal marker class.
namespace PDOID
{
	internal static class NamespaceMarker { }
}

namespace PDOIO
{
	internal static class NamespaceMarker { }
}

namespace CYVERALoader
{
	internal static class NamespaceMarker { }
}
