/*
 * Supplies the Vector4 arithmetic for VectorMathNode: A scaled or divided by the "float" input, or
 * A plus or minus B.
 */
using UnityEngine;
using Newtonsoft.Json;


public class Vector4MathNode : VectorMathNode<Vector4, Vector4InHook, Vector4OutHook>
{
    public override Vector4 GetMultiplyResult(NodeHookBase hook)
    {
        return (inputs[vectorA] as Vector4InHook).GetValue() * (inputs["float"] as FloatInHook).GetValue();
    }

    public override Vector4 GetDivideResult(NodeHookBase hook)
    {
        float divider = (inputs["float"] as FloatInHook).GetValue();
        // Division by zero is logged, and the quotient is returned either way.
        if (divider == 0)
        {
            Debug.LogError(error);
        }
        // For example, A = (2, 4, 6, 8) with float 2 gives (1, 2, 3, 4).
        return (inputs[vectorA] as Vector4InHook).GetValue() / divider;
    }

    public override Vector4 GetAddResult(NodeHookBase hook)
    {
        return (inputs[vectorA] as Vector4InHook).GetValue() + (inputs[vectorB] as Vector4InHook).GetValue();
    }

    public override Vector4 GetSubtractResult(NodeHookBase hook)
    {
        return (inputs[vectorA] as Vector4InHook).GetValue() - (inputs[vectorB] as Vector4InHook).GetValue();
    }
}
