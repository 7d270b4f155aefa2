/*
 * Vector2 versions of the four operations declared by VectorMathNode, each reading its input hooks
 * when the output is pulled. Multiply and divide scale vectorA by the "float" input, and add and
 * subtract combine vectorA with vectorB.
 */
using UnityEngine;

public class Vector2MathNode : VectorMathNode<Vector2, Vector2InHook, Vector2OutHook>
{
	public override Vector2 GetMultiplyResult (NodeHookBase hook)
	{
		return ((Vector2InHook)inputs[vectorA]).GetValue() * ((FloatInHook)inputs["float"]).GetValue();			
	}
	
	public override Vector2 GetDivideResult (NodeHookBase hook)
	{
		float f = ((FloatInHook)inputs["float"]).GetValue();
		// A zero divisor is logged but still used, so components come out infinite or NaN; (2, 0)
		// / 0 gives (Infinity, NaN).
		if(f == 0)
		{
			Debug.LogError(error);
		}
		return ((Vector2InHook)inputs[vectorA]).GetValue() / f;
	}
	
	public override Vector2 GetAddResult (NodeHookBase hook)
	{
		return ((Vector2InHook)inputs[vectorA]).GetValue() + ((Vector2InHook)inputs[vectorB]).GetValue();
	}
	
	public override Vector2 GetSubtractResult (NodeHookBase hook)
	{
		return ((Vector2InHook)inputs[vectorA]).GetValue() - ((Vector2InHook)inputs[vectorB]).GetValue();						
	}
}
