// Stand-in for namespaces of libraries that scripts import with `using` but take nothing from. A namespace of a referenced
// assembly exists only if it holds a type, so each holds one empty marker.
namespace Constants
{
	public static class ConstantsNamespace { }
}

namespace SAO
{
	public static class SAONamespace { }
}

namespace SampleClassLibrary
{
	public static class SampleClassLibraryNamespace { }
}

namespace MiniJSON
{
	public static class MiniJSONNamespace { }
}
