/*
 * Reads and writes one value held in an ObjectHolder that the tree's TreeCommunicator looks up by
 * target ID and key, so nodes resolving the same pair can exchange values through it. Activate
 * must have fetched the communicator before any hook touches ValueHolder, which resolves the
 * holder on first use and keeps it. Setters store any of five types boxed in Obj. Getters return
 * the value only when it has the requested type, otherwise a default. CheckRequirements allows one
 * connected input and one connected output.
 */
using UnityEngine;
using Newtonsoft.Json;

public class RemoteValue : BehaviorNode, iValueNode {

	/*
	 * public properties and methods
	 */
	public string key = string.Empty;
	public string targetID = string.Empty;
	
	private TreeCommunicator treeComm;
	private ObjectHolder valueHolder;
	
	[JsonIgnore]
	private ObjectHolder ValueHolder { 
		// Resolved once and cached, so later changes to key or targetID do not reach an already
		// resolved holder.
		get { if (valueHolder == null) valueHolder = treeComm.GetRef(TargetID, key); return valueHolder; } 
	}
	
	[JsonIgnore]
	private string TargetID { 
		get { 
			if (string.IsNullOrEmpty (targetID)) {
				// An empty targetID is replaced with the handler's target ID and kept, so this
				// lookup happens only once.
				targetID = tree.handler.GetTargetID ();
				/*
				 * this will only work if we're in AR or through the playground. If default target is 
				 * triggered with, this is not working, that's why we need to set it manually
				 */
			} 
			return targetID; 
		} 
	}
	protected override void SetupHooks ()
	{
		base.SetupHooks ();		
		inputs.Add ("string" , new StringInHook (this, SetString));
		inputs.Add ("int" , new IntInHook (this, SetInt));
		inputs.Add ("float" , new FloatInHook (this, SetFloat));
		inputs.Add ("bool" , new BoolInHook (this, SetBool));
		inputs.Add ("vector3" , new Vector3InHook (this, SetVector3));
		outputs.Add ("string" , new StringOutHook (this, GetString));
		outputs.Add ("int" , new IntOutHook (this, GetInt));
		outputs.Add ("float" , new FloatOutHook (this, GetFloat));
		outputs.Add ("bool" , new BoolOutHook (this, GetBool));
		outputs.Add ("vector3" , new Vector3OutHook (this, GetVector3));
	}
	
	/// <summary>
	/// Marks every hook Required, then each connected hook disables all the others in the same
	/// dictionary.
	/// </summary>
	private void AllowOnlySingleHook(System.Collections.Generic.Dictionary<string, NodeHookBase> hooks)
	{
		foreach (NodeHookBase input in hooks.Values) {
			input.hookState = HookState.Required;
		}
		
		foreach (NodeHookBase input in hooks.Values) {
			if (input.GetHook() != null) {
				foreach (NodeHookBase anotherInput in hooks.Values) {
					if (anotherInput != input) {
						anotherInput.hookState = HookState.Disabled;
					}
				}
			}
		}
	}
	
	public override void CheckRequirements ()
	{		
		AllowOnlySingleHook (inputs);
		AllowOnlySingleHook (outputs);
		
		base.CheckRequirements ();
	}
	
	//events and inputs are below
	private void SetString (string newValue, NodeHookBase hook)
	{
		// Each setter replaces Obj whatever type it held before.
		ValueHolder.Obj = newValue;
	}
	
	private void SetInt (int newValue, NodeHookBase hook)
	{
		ValueHolder.Obj = newValue;
	}
	
	private void SetFloat (float newValue, NodeHookBase hook)
	{
		ValueHolder.Obj = newValue;
	}
	
	private void SetBool (bool newValue, NodeHookBase hook)
	{
		ValueHolder.Obj = newValue;
	}
	
	private void SetVector3 (Vector3 newValue, NodeHookBase hook)
	{
		ValueHolder.Obj = newValue;
	}
	
	//outputs are below
	public string GetString (NodeHookBase hook)
	{
		// Any Obj that is not a string yields null here.
		return ValueHolder.Obj as string;
	}
	
	public int GetInt (NodeHookBase hook)
	{
		// The as cast needs an exact type match: a stored float 2.5 reads as 0 here, and a stored
		// int 5 reads as 0 in GetFloat.
		int? result = ValueHolder.Obj as int?;
		return (result.HasValue) ? result.Value : 0;
	}
	
	public float GetFloat (NodeHookBase hook)
	{
		float? result = ValueHolder.Obj as float?;
		return (result.HasValue) ? result.Value : 0;
	}
	
	public bool GetBool (NodeHookBase hook)
	{
		bool? result = ValueHolder.Obj as bool?;
		return (result.HasValue) ? result.Value : false;
	}
	
	public Vector3 GetVector3 (NodeHookBase hook)
	{
		Vector3? result = ValueHolder.Obj as Vector3?;
		return (result.HasValue) ? result.Value : Vector3.zero;
	}

	protected override void Activate ()
	{
		// Fetched once on activation; ValueHolder relies on it being set before any hook fires.
		if (treeComm == null) {
			treeComm = tree.GetTreeCommunicator ();
		}
	}
}
