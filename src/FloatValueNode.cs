/*
 * Exposes a single float value to the node graph through the shared ValueNode base.
 */
using UnityEngine;

public class FloatValueNode : ValueNode<float, FloatInHook, FloatOutHook>
{
	public FloatValueNode()
	{
	}
}
