using System;
using System.Collections.Generic;

public static class NodeUtils
{
	private static readonly Dictionary<Type, string> builtInNames = new Dictionary<Type, string>
	{
		{ typeof(bool), "bool" },
		{ typeof(int), "int" },
		{ typeof(float), "float" },
		{ typeof(string), "string" },
	};

	// The name a node gives the hooks of a value type: the C# keyword for built-in types, else the
	// class name in lower case, e.g. "float", "vector3", "color32", "material".
	public static string GetTypeName(Type type)
	{
		string name;
		if (builtInNames.TryGetValue(type, out name))
		{
			return name;
		}
		return type.Name.ToLowerInvariant();
	}
}
