/*
 * Holds one serialized float value and fires after each accepted change.
 */
using UnityEngine;

public abstract class FloatLogicBase : NumericalLogicBase 
{
	[SerializeField]
	float value = 0;
	public float GetFloatValue()
	{
		return value;
	}

	public override string GetValueAsString()
	{
		return value.ToString();
	}

	public override object GetValue()
	{
		return value;
	}

	public override void SetValue (object newValue)
	{
		if(newValue == null)
		{
			Debug.LogError("The new value is empty or is null");
			return;
		}
		// A boxed int is widened, so SetValue(3) stores 3f; a boxed double such as 3.0 is rejected
		// with an error.
		if(newValue is float || newValue is int)
		{
			value = newValue is int ? (int)newValue : (float)newValue;
			Fire();
		}
		else
		{
			Debug.LogError ("The new value is not a float or int.");
		}
	}
}
