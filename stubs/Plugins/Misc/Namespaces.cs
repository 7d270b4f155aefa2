// Stand-in for the Metaio SDK and SimpleJSON: namespaces the scripts import and use nothing from.
// A namespace of a referenced assembly exists only with a type in it.
namespace Metaio
{
	internal static class Namespace { }
}

namespace SimpleJSON
{
	internal static class Namespace { }
}
