/*
 * Extends the non-generic IDictionary contract with access to the underlying dictionary as an
 * object.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable
	{
		object UnderlyingDictionary { get; }
	}
}
