using System;
using System.Collections.Generic;

// Keys compare ordinally without case, as HTTP header names do: "ETag" finds "Etag".
public class CaseInsensitiveOrdinalDictionary<T> : Dictionary<string, T>
{
	public CaseInsensitiveOrdinalDictionary()
		: base(StringComparer.OrdinalIgnoreCase)
	{
	}
}
