/*
 * Combines two numerical logic values with one arithmetic operator and writes the result into the
 * output value when one is set, or else over the first value. Both paths call DoModification,
 * which reads the operands as floats and returns null for an unknown operator, so nothing is
 * written in that case.
 */
using UnityEngine;

/// <summary>
/// Applies an arithmetic operation to two numerical values and stores the result.
/// </summary>
public abstract class NumericalLogicModifyReactorImpl : FireReactorBase
{
	// Public

	public NumericalModifier modifierType;

	public NumericalLogicBase firstValue;
	public NumericalLogicBase secondValue;
	public NumericalLogicBase outputValue;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{
		if (firstValue == null || secondValue == null)
		{
			Debug.LogError("First and/or second value(s) are not set in  [ " + GetInstanceID() + " ] ");
			return;
		}

		if (outputValue == null)
		{
			StoreIntoFirstValue();
		}
		else
		{
			StoreIntoOutputValue();
		}
	}

	void StoreIntoFirstValue ()
	{
		float modifiedValue;

		object answer = DoModification();

		if(answer == null)
		{
			Debug.LogError("Modifier type is unknown in  [ " + GetInstanceID() + " ] ");
			return;
		}

		modifiedValue = (float)answer;

		if(firstValue is FloatLogicBase)
		{
			firstValue.SetValue(modifiedValue);
		}else if(firstValue is IntLogicBase)
		{
			// Int targets get the rounded result, so 7 divided by 2 gives 3.5, stored as 4.
			firstValue.SetValue((int)Mathf.Round(modifiedValue));
		}
	}

	void StoreIntoOutputValue ()
	{
		float modifiedValue;

		object answer = DoModification();

		if(answer == null)
		{
			Debug.LogError("Modifier type is unknown in  [ " + GetInstanceID() + " ] ");
			return;
		}

		modifiedValue = (float)answer;

		// A target that is neither float nor int is left unchanged, and no error is logged.
		if(outputValue is FloatLogicBase)
		{
			outputValue.SetValue(modifiedValue);
		}else if(outputValue is IntLogicBase)
		{
			outputValue.SetValue((int)Mathf.Round(modifiedValue));
		}
	}

	object DoModification()
	{
		float firstValue = 0;
		float secondValue = 0;
		int intValue = 0;

		// An operand of any other type counts as 0.
		if(this.firstValue is FloatLogicBase)
		{
			firstValue = (float)this.firstValue.GetValue();
		}else if(this.firstValue is IntLogicBase)
		{
			intValue = (int)this.firstValue.GetValue();
			firstValue = intValue;
		}

		if(this.secondValue is FloatLogicBase)
		{
			secondValue = (float)this.secondValue.GetValue();
		}else if(this.secondValue is IntLogicBase)
		{
			intValue = (int)this.secondValue.GetValue();
			secondValue = intValue;
		}

		switch (modifierType)
		{
		case NumericalModifier.add:
			return firstValue + secondValue;
		case NumericalModifier.divide:
			// Float division by zero does not throw: it yields infinity or NaN, and that value is
			// stored.
			return firstValue /  secondValue;
		case NumericalModifier.multiple:
			return firstValue * secondValue;
		case NumericalModifier.subtract:
			return firstValue - secondValue;
		default:
			return null;
		}
	}

	public enum NumericalModifier
	{
		add,
		divide,
		multiple,
		subtract
	}
}
