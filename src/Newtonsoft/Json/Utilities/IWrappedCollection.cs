/*
 * Extends the non-generic IList contract with access to the underlying collection as an object.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedCollection : IList, ICollection, IEnumerable
	{
		object UnderlyingCollection { get; }
	}
}
