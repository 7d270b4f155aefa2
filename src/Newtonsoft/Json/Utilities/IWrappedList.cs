/*
 * Extends the non-generic IList contract with access to the underlying list as an object.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedList : IList, ICollection, IEnumerable
	{
		object UnderlyingList { get; }
	}
}
