/*
 * Fires "Focus" when a raycast from the screen centre starts hitting the node's object, and
 * "Unfocus" when it stops. Activate finds or adds a ScreenRaycaster on the object and records the
 * centre point. Update raycasts every frame and changes the Focused property only on a transition.
 * The property's setter fires the matching output, so each output fires once per change.
 */
using UnityEngine;
using Newtonsoft.Json;

public class FocusUnfocusTriggerNode : BehaviorNode, iTriggerNode
{
	ScreenRaycaster screenRaycaster;

	[JsonIgnore]
	Vector2 screenCenter;

	[JsonIgnore]
	bool focused                           = false;
	bool Focused
	{
		get
		{
			return focused;
		}
		set
		{
			focused = value;

			if(value)
			   Focus();
			else
				Unfocus();
		}
	}

	public FocusUnfocusTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		AddObjectInHook();

		outputs.Add("Focus", new TriggerHook(this));
		outputs.Add("Unfocus", new TriggerHook(this));
	}

	protected override void Activate()
	{
		if(Object == null)
			return;

		screenRaycaster = Object.GetComponent<ScreenRaycaster>();

		if(screenRaycaster == null)
			screenRaycaster = Object.AddComponent<ScreenRaycaster>();

		// The centre is taken once, at activation; on a 1920x1080 screen it is (960, 540).
		screenCenter = new Vector2(Screen.width/2f, Screen.height/2f);
	}


	public override void Update()
	{
		// Until Activate has found an object, Update does nothing.
		if(screenRaycaster == null)
			return;

		base.Update();

		ScreenRaycastData data;
		screenRaycaster.Raycast(screenCenter, out data);

		if(!Focused)
		{
			if(data.GameObject != null && data.GameObject == Object)
			{
				Focused = true;
			}
		}
		else if(data.GameObject == null || data.GameObject != Object)
			Focused = false;
	}

	void Focus()
	{
		(outputs["Focus"] as TriggerHook).Fire();
	}

	void Unfocus()
	{
		(outputs["Unfocus"] as TriggerHook).Fire();
	}
}
