/*
 * Holds one serialized bool behind the ValueLogicBase get/set contract; a successful SetValue
 * stores the bool and then fires the attached reactors.
 */
using UnityEngine;

public abstract class BoolLogicBase : ValueLogicBase 
{
		
	
	[SerializeField] private bool value;
	public bool GetBoolValue() { return this.value; }
	
	public override string GetValueAsString ()
	{
		return this.value.ToString();
	}
	
	public override System.Object GetValue ()
	{
		return this.value;
	}
	
	public override void SetValue (System.Object newValue)
	{
		if(newValue == null)
		{
			Debug.LogError("The new value is empty or is null");
			return;
		}
		
		// Values that are not bool are dropped without a log and without firing.
		if(newValue is bool) {
			this.value = (bool)newValue;
			Fire();
		}
	}
}
