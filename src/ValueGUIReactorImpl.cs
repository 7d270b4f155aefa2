using UnityEngine;

/// <summary>
/// Value GUI Reactor.
/// </summary>
public abstract class ValueGUIReactorImpl : FireReactorBase
{

	// Public
	public ValueLogicBase textValue;
	public string format;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{
		// Fire only logs a warning; format and textValue are never read here.
		Debug.LogWarning("NGUI not installed, please install NGUI and define NGUI_INSTALLED in your project");
	}
}
