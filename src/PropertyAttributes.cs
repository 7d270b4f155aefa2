using System;
using UnityEngine;

// Inspector hints; they change nothing at run time.

// A float field edited as a slider between min and max.
public sealed class RangePropertyAttribute : PropertyAttribute
{
	public readonly float min;
	public readonly float max;

	public RangePropertyAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}

// An array whose elements are labelled with the names of an enum, one element per value.
public sealed class EnumerateArrayAttribute : PropertyAttribute
{
	public readonly Type enumType;

	public EnumerateArrayAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}

// A field shown but not editable.
public sealed class ReadOnlyAttribute : PropertyAttribute
{
}
