/*
 * Lets the player drag a scene object by touch. Activate attaches a BehaviorNodeObjectHelper to
 * the connected object and registers drag and finger callbacks on it. A finger down on the object
 * sets touchActive and makes its Rigidbody kinematic. While touchActive is set, each drag event
 * moves the object toward the pointer along the enabled axes. A finger up anywhere clears
 * touchActive and makes the body non-kinematic again, and every callback returns early once the
 * node is no longer Alive.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class DragObjectNode: BehaviorNode , iObjectNode
{
	[JsonIgnore]
	private const string NO_AXIS_SET_WARNING = "Axis not set, please set an axis";
	
	/// <summary>
	/// Each enabled axis gets its own DragMovement step per drag event; with none enabled, drags
	/// only log an error.
	/// </summary>
	public bool xAxis = false, yAxis = false, zAxis = false;
	[JsonIgnore]
	private bool touchActive = false;

	public int numFingers = 1;
	public float movementTolerance = 5f;

	public float movementSpeed = 5f;
	
	[JsonIgnore]
	private Vector3 previousInputPos = Vector3.zero;
	
	protected override void SetupHooks() {
		base.SetupHooks();
		
		inputs.Add("object", new ObjectInHook(this, false));
	}
	
	public override void CheckRequirements() {
		inputs["object"].hookState = HookState.Required;

		base.CheckRequirements();
	}
	
	/// <summary>
	/// Registration happens on each activation, and GetComponent lets an existing helper on the
	/// object be used instead of adding another.
	/// </summary>
	protected override void Activate() {
		base.Activate();
		
		if (Object == null) {
			return;
		}
	
		BehaviorNodeObjectHelper nodeHelper = Object.GetComponent<BehaviorNodeObjectHelper>();			//Checks for a BehaviorNodeObjectHelper Component
		if(nodeHelper == null)
		{
			nodeHelper = Object.AddComponent <BehaviorNodeObjectHelper>();		//Add it if not exists
		}
		
		if(nodeHelper != null)
		{
			nodeHelper.RegisterDrag(numFingers, movementTolerance, OnDrag);
			nodeHelper.RegisterFingerDetectors(OnFingerDown, OnFingerUp);
		}
	}

	private void OnDrag (DragGesture gesture)
	{
		if (!Alive) {
			return;
		}
		
		if(touchActive)
		{
			CalculateWorldCordinates(new Vector3(gesture.Position.x, gesture.Position.y, 0));
		}
	}
	
	private void OnFingerDown (FingerDownEvent e)
	{
		if (!Alive) {
			return;
		}
		// The !touchActive check keeps a repeated finger down from running ObjectEngaged again
		// while a drag is already engaged.
		if (e.Selection == Object && !touchActive)
		{
			touchActive = true;
			ObjectEngaged();
		}
	}
	
	private void OnFingerUp (FingerUpEvent e)
	{
		if (!Alive) {
			return;
		}
		if (e.Selection == Object || touchActive)				//Touch up event can happen outside of object
		{
			if(touchActive)
			{
				touchActive = false;
				ObjectDisengaged();
			}
		}
	}
	
	private void DisengageRigiBody()
	{
		if(Object != null && Object.GetComponent<Rigidbody>() != null)
		{
			Object.rigidbody.isKinematic = true;		//Prevent reset on drag
			Object.rigidbody.Sleep();					//Stop any movement
		}
	}

	private void EngageRigiBody()
	{
		if(Object != null && Object.GetComponent<Rigidbody>() != null)
		{
			Object.rigidbody.isKinematic = false;
			Object.rigidbody.WakeUp();
		}
	}
	
	private void ObjectEngaged()
	{
		Debug.LogWarning(GetType().ToString() + " [ " + tree.GetInstanceID() + "]- " + Object.name + " Engaged");
		DisengageRigiBody ();
	}
	
	private void ObjectDisengaged ()
	{
		Debug.LogWarning (GetType ().ToString() + " [ " + tree.GetInstanceID() + "]- " + Object.name + " Disengaged");
		EngageRigiBody();
	}
	
	private void CalculateWorldCordinates(Vector3 _input)
	{
		if (!xAxis && !yAxis && !zAxis)
		{
			Debug.LogError (GetType().ToString() + " [ " + tree.GetInstanceID () + " ]- Axis not selected on: " + Object.name);
			return;
		}
		
		// Kinematic is applied again on every drag event, not only on engage, before the transform
		// is moved directly.
		if (Object.GetComponent<Rigidbody>() != null) {
			Object.rigidbody.isKinematic = true;
		}
		
		// Z runs before X and Y because each DragMovement call overwrites previousInputPos with
		// the current input; if Z ran after them, its delta would always be zero.
		if (zAxis) {
			DragMovement  ( NodeEnumTypes.Axis.Z, _input);
		}
		
		if (xAxis) {
			DragMovement (NodeEnumTypes.Axis.X, _input);
		}
		
		if (yAxis) {
			DragMovement (NodeEnumTypes.Axis.Y, _input);
		}
	}

	void DragMovement (NodeEnumTypes.Axis axis, Vector3 input)
	{
		// The target starts at the current position, so only the axis handled below changes it.
		Vector3 tempPos = Object.transform.position;
		Plane tempPlane;
		tempPlane = new Plane ();
		// The plane faces along the camera's forward direction and passes through the object, so
		// the ray hit keeps the object at its current depth along that direction.
		tempPlane.SetNormalAndPosition (Camera.main.transform.forward, Object.transform.position);
		Ray mouseRay = Camera.main.ScreenPointToRay (input);
		float collisionDistance;
		tempPlane.Raycast (mouseRay, out collisionDistance);

		// The point of intersection between the mouse and the plane
		Vector3 worldPosition = mouseRay.GetPoint(collisionDistance);

		switch (axis) 
		{
			case NodeEnumTypes.Axis.X:
				tempPos.x = worldPosition.x;
			break;
						
			case NodeEnumTypes.Axis.Y:
				tempPos.y = worldPosition.y;
			break;
				
			case NodeEnumTypes.Axis.Z:
				// Z uses screen-pixel deltas since the previous drag event, added directly as
				// world units; e.g. previous (100,200) and now (130,190) give a horizontal delta
				// of -30, which beats the vertical 10, so the target z is z - 30.
				float horizontalDelta = previousInputPos.x - input.x;
				float verticalDelta = previousInputPos.y - input.y;
				if (Math.Abs(horizontalDelta) > 0 || Math.Abs (verticalDelta) > 0)
				{
					//move on whichever has the larger delta
					if (Math.Abs(horizontalDelta) > Math.Abs (verticalDelta))
					{
						tempPos.z = Object.transform.position.z + horizontalDelta;
					}
					
					else
					{
						tempPos.z = Object.transform.position.z + verticalDelta;
					}
					
				}
			
			break;
			
			default:
				Debug.LogWarning(NO_AXIS_SET_WARNING);
			break;
		}

		// MoveTowards caps each step at movementSpeed * deltaTime, e.g. 5 * 0.02 = 0.1 units, so
		// the object trails a fast pointer over several frames.
		Object.transform.position = Vector3.MoveTowards(Object.transform.position, tempPos, movementSpeed*Time.deltaTime);
		previousInputPos = input;
	}
}
