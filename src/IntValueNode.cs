/*
 * Exposes a single int value to the node graph through the shared ValueNode base.
 */
using UnityEngine;

public class IntValueNode : ValueNode<int, IntInHook, IntOutHook>
{
	public IntValueNode()
	{
	}
}
