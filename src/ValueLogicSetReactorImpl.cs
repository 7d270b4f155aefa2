using UnityEngine;

/// <summary>
/// Copies one logic value into another of the same type.
/// </summary>
public abstract class ValueLogicSetReactorImpl : FireReactorBase
{

	// Public
	public ValueLogicBase CurrentValue;
	public ValueLogicBase SetToValue;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{
		// Only the same concrete type can be copied; a null field throws here.
		if(CurrentValue.GetType ().UnderlyingSystemType != SetToValue.GetType ().UnderlyingSystemType)
		{
			Debug.LogError("The values in  [ " + GetInstanceID() + " ]  are of different Logic behavoir types.");
			return;
		}

		if(CurrentValue is BoolLogicBase || CurrentValue is FloatLogicBase ||
		   CurrentValue is IntLogicBase || CurrentValue is StringLogicBase)
		{
			// The value object is passed straight through; its type matches because both fields
			// share one type.
			CurrentValue.SetValue(SetToValue.GetValue());
		}else
		{
			Debug.LogError("This is an unknown Logic behavoir type assign in [ " + GetInstanceID() + " ] ");
			return;
		}
	}
}
