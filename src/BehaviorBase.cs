/*
 * Gives each behavior a registration and liveness life cycle run by BehaviorController. Start
 * registers the component, and each Update retries until that succeeds. Enabling, disabling and
 * the controller flip Alive, whose setter calls the ActivateBehavior or DeactivateBehavior hooks,
 * and destruction runs DoOnDestroy and then unregisters. Per-frame work arrives through
 * UpdateBehavior and LateUpdateBehavior, which the controller calls only while Alive.
 */
using System;
using UnityEngine;

public class BehaviorConst {
	//Component Menu Paths
	const string COMPONENT_MENU_PATH = "Galdarix Behaviors/";
	public const string AUTO_COMPONENT_MENU_PATH = COMPONENT_MENU_PATH + "Auto/";

	//Reactors
	const string REACTOR_COMPONENT_MENU_PATH = COMPONENT_MENU_PATH + "Reactor/";
	public const string CONTROL_REACTOR_COMPONENT_MENU_PATH = REACTOR_COMPONENT_MENU_PATH + "Control/";
	public const string FIRE_REACTOR_COMPONENT_MENU_PATH = REACTOR_COMPONENT_MENU_PATH + "Fire/";
		
	//Triggers
	const string TRIGGER_COMPONENT_MENU_PATH = COMPONENT_MENU_PATH + "Trigger/ ";
	public const string CONTROL_TRIGGER_COMPONENT_MENU_PATH = TRIGGER_COMPONENT_MENU_PATH + "Control/";
	public const string FIRE_TRIGGER_COMPONENT_MENU_PATH = TRIGGER_COMPONENT_MENU_PATH + "Fire/";
}

public abstract class BehaviorBase : MonoBehaviour
{
	bool registered = false;
	bool alive = false;

	public bool Alive 
	{ 
		get { return alive; } 
		set
		{
			// Hooks run only when the value actually changes. Asking for true while the component
			// is disabled takes the else branch, so DeactivateBehavior runs and alive stays false.
			if(alive != value)
			{
				if(value && enabled)
				{
					ActivateBehavior();
					alive = true;
				}
				else
				{
					DeactivateBehavior();
					alive = false;
				}
			}
		} 
	}
	
	void Awake ( )
	{
	}

	void Start ()
	{
		Register ();
	}
	
	void OnDestroy ()
	{
		DoOnDestroy ();
		// Unregistering sets Alive to false, so DeactivateBehavior runs after DoOnDestroy.
		BehaviorController.UnregisterBehavior (this);
	}

	void OnDisable ()
	{
		Alive = false;
	}

	void OnEnable()
	{
		// Until registration succeeds, enabling leaves Alive unchanged.
		if (registered)
		{
			Alive = BehaviorController.Alive;
		}
	}

	void Update () {
		// Retried every frame, because registration returns false while no controller instance
		// exists.
		Register ();
	}

	protected void Register ()
	{
		if (!registered)
		{
			registered = BehaviorController.RegisterBehavior (this);
		}
	}

	public virtual void UpdateBehavior () { }
	public virtual void LateUpdateBehavior () { } 
	public virtual void ResetBehavior () { }
	protected virtual void ActivateBehavior () { }
	protected virtual void DeactivateBehavior () { }
	protected virtual void DoOnDestroy ( ) { }

	protected static void Log(object message, UnityEngine.Object context = null)
	{

		// Plain messages need logging level 2 or higher, while warnings below need level 1.
		if (IOManager.LoggingLevel < 2)
			return;

		if (context == null)
			Debug.Log(message);
		else
			Debug.Log(message, context);
	}

	protected static void LogWarning(object message, UnityEngine.Object context = null)
	{
		if (IOManager.LoggingLevel < 1)
			return;

		if (context == null)
			Debug.LogWarning(message);
		else
			Debug.LogWarning(message, context);
	}
}
