/*
 * Exposes a single bool value to the node graph through the shared ValueNode base.
 */
using UnityEngine;

public class BoolValueNode : ValueNode<bool, BoolInHook, BoolOutHook>
{
	public BoolValueNode()
	{
	}
}
