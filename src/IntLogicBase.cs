/*
 * Holds one serialized int value and fires after each accepted change.
 */
using UnityEngine;

public abstract class IntLogicBase : NumericalLogicBase 
{
	[SerializeField]
	int value = 0;
	public int GetIntValue()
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
		// Only a boxed int passes; a boxed float such as 2f is rejected and Fire is not called.
		if(newValue is int)
		{
			value = (int)newValue;
			Fire();
		}
		else
		{
			Debug.LogError ("The new value is not an int.");
		}
	}
}
