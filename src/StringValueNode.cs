/*
 * Exposes a single string value to the node graph through the shared ValueNode base.
 */
using UnityEngine;

public class StringValueNode : ValueNode<string, StringInHook, StringOutHook>
{
	public StringValueNode()
	{
	}
}
