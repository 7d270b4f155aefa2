/*
 * Stores one serialized string behind the ValueLogicBase contract, and fires its reactors after
 * each accepted SetValue.
 */
using UnityEngine;

public abstract class StringLogicBase : ValueLogicBase 
{
	
	[SerializeField] private string value;
	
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
		
		// Only string values are stored; other types are dropped without a log.
		if(newValue is string) {
			this.value = newValue as string;
			Fire();
		}
	}
}
