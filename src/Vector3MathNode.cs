/*
 * Vector3 versions of VectorMathNode's four operations, reading the input hooks each time an
 * output is pulled. Multiply and divide scale vectorA by the "float" input, and add and subtract
 * combine vectorA with vectorB.
 */
using UnityEngine;

public class Vector3MathNode : VectorMathNode<Vector3, Vector3InHook, Vector3OutHook>
{
	public override Vector3 GetMultiplyResult (NodeHookBase hook)
	{
		return ((Vector3InHook)inputs[vectorA]).GetValue() * ((FloatInHook)inputs["float"]).GetValue();			
	}
	
	public override Vector3 GetDivideResult (NodeHookBase hook)
	{
		float f = ((FloatInHook)inputs["float"]).GetValue();
		// Division by zero is only logged. The vector is still divided, giving infinite or NaN
		// components such as (1, 0, 0) / 0 = (Infinity, NaN, NaN).
		if(f == 0)
		{
			Debug.LogError(error);
		}
		return ((Vector3InHook)inputs[vectorA]).GetValue() / f;
	}
	
	public override Vector3 GetAddResult (NodeHookBase hook)
	{
		return ((Vector3InHook)inputs[vectorA]).GetValue() + ((Vector3InHook)inputs[vectorB]).GetValue();
	}
	
	public override Vector3 GetSubtractResult (NodeHookBase hook)
	{
		return ((Vector3InHook)inputs[vectorA]).GetValue() - ((Vector3InHook)inputs[vectorB]).GetValue();						
	}
}
