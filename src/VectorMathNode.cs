/*
 * Base for vector arithmetic nodes. It has two vector inputs keyed by the type name plus "A" and
 * "B", a "float" input, and four outputs: "*", "/", "+" and "-". Each output is initialised with
 * one abstract method as its value source, so subclasses supply only the arithmetic.
 * CheckRequirements splits the node into a vector-with-vector mode for + and - and a
 * vector-with-float mode for * and /.
 */
using UnityEngine;
using Newtonsoft.Json;


public abstract class VectorMathNode<T, U, V>
    : BehaviorNode, iRelayNode
    where U : InHook<V, T>, new()
    where V : OutHook<U, T>, new()
{
	/// <summary>
	/// Exposed to subclasses for the divide-by-zero log.
	/// </summary>
	protected const string error = "Vector should not devide 0!";
    private const string indexA = "A";
    private const string indexB = "B";
    /// <summary>
    /// Input keys built in SetupHooks. Subclasses index inputs through these instead of fixed
    /// strings.
    /// </summary>
    protected string vectorA;
    protected string vectorB;
    public abstract T GetMultiplyResult(NodeHookBase hook);
    public abstract T GetDivideResult(NodeHookBase hook);
    public abstract T GetAddResult(NodeHookBase hook);
    public abstract T GetSubtractResult(NodeHookBase hook);

    protected override void SetupHooks()
    {
        base.SetupHooks();
        string valueTypeString = NodeUtils.GetTypeName(typeof(T));

        vectorA = valueTypeString + indexA;
        vectorB = valueTypeString + indexB;

        U inHookA = new U();
        inHookA.Init(this, null);
        inputs.Add(vectorA, inHookA);

        U inHookB = new U();
        inHookB.Init(this, null);
        inputs.Add(vectorB, inHookB);

        inputs.Add("float", new FloatInHook(this));

        V outHookA = new V();
        // Each output gets one arithmetic method as its value source.
        outHookA.Init(this, GetMultiplyResult);
        outputs.Add("*", outHookA);

        V outHookB = new V();
        outHookB.Init(this, GetDivideResult);
        outputs.Add("/", outHookB);

        V outHookC = new V();
        outHookC.Init(this, GetAddResult);
        outputs.Add("+", outHookC);

        V outHookD = new V();
        outHookD.Init(this, GetSubtractResult);
        outputs.Add("-", outHookD);
    }

    public override void CheckRequirements()
    {
        inputs[vectorA].hookState = HookState.Required;
        inputs[vectorB].hookState = HookState.Required;
        inputs["float"].hookState = HookState.Required;

        outputs["*"].hookState = HookState.Required;
        outputs["/"].hookState = HookState.Required;
        outputs["+"].hookState = HookState.Required;
        outputs["-"].hookState = HookState.Required;
        
		// Connecting any output relaxes all four to Enabled before the mode rules below run.
		if (outputs["+"].GetHook() != null ||
			outputs["-"].GetHook() != null ||
			outputs["*"].GetHook() != null ||
			outputs["/"].GetHook() != null
			)
        {
            outputs["*"].hookState = HookState.Enabled;
            outputs["/"].hookState = HookState.Enabled;
            outputs["+"].hookState = HookState.Enabled;
            outputs["-"].hookState = HookState.Enabled;
        }

        // Vector mode: B, "+" or "-" connected disables the float input and the scalar outputs.
        if (inputs[vectorB].GetHook() != null ||
			outputs["+"].GetHook() != null ||
			outputs["-"].GetHook() != null
			)
        {
            inputs["float"].hookState = HookState.Disabled;
            outputs["*"].hookState = HookState.Disabled;
            outputs["/"].hookState = HookState.Disabled;
        }


        // Scalar mode mirrors the vector rule. If both modes are wired, for example B and float
        // both connected, both blocks run and B, float and all four outputs end Disabled.
        if (inputs["float"].GetHook() != null ||
			outputs["*"].GetHook() != null ||
			outputs["/"].GetHook() != null
			)
        {
            inputs[vectorB].hookState = HookState.Disabled;
            outputs["+"].hookState = HookState.Disabled;
            outputs["-"].hookState = HookState.Disabled;
        }
        base.CheckRequirements();
    }
}
