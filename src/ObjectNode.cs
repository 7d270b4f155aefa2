/*
 * Wraps one scene GameObject as a tree node and exposes its transform and active state through
 * matching input and output hooks. The object is resolved lazily by node ID from the tree when not
 * held, and every getter and setter goes through Obj. Setters write straight into the transform,
 * and getters read it back when a hook is read. Update refreshes values only when autoUpdate is
 * on.
 */
using UnityEngine;

using Newtonsoft.Json;

public class ObjectNode : AssetNode {
	
	public bool autoUpdate;
	
	[JsonIgnore]
	private GameObject obj;
	
	public ObjectNode() {
	
	}
	
	/// <summary>
	/// Assigns through Obj and then reads obj.name, so the object passed in must be non-null.
	/// </summary>
	public ObjectNode(BehaviorTreeBase tree, Rect rect, GameObject obj) : base(rect) {
		this.tree = tree;
		Obj = obj;
		this.nodeName = this.obj.name;
	}
	
	[JsonIgnore]
	public GameObject Obj {
		get {
			// Unity's null check also treats a destroyed object as null, so a destroyed object
			// triggers a fresh lookup; a failed lookup logs and returns null.
			if(obj == null && tree != null) {
				obj = (GameObject) tree.GetObjectFromNodeID(GetNodeID());
				if(obj == null) {
					Debug.LogError("Couldn't find object with NodeID "+GetNodeID());
				}
			}
			return obj;
		}
		set {
			obj = value;
		}
	}

	private GameObject GetObject() {
		return Obj;
	}

	protected override void SetupHooks() {
		base.SetupHooks();
		
		outputs.Add("object", new ObjectOutHook(this, GetObject));
		inputs.Add("pos", new Vector3InHook(this, SetPosition));
		inputs.Add("rot", new Vector3InHook(this, SetRotation));
		inputs.Add("scale", new Vector3InHook(this, SetScale));
		
		inputs.Add("locPos", new Vector3InHook(this, SetLocalPosition));
		inputs.Add("locRot", new Vector3InHook(this, SetLocalRotation));
		inputs.Add("locScale", new Vector3InHook(this, SetLocalScale));

		inputs.Add("active", new BoolInHook(this, SetActive));

		outputs.Add("pos", new Vector3OutHook(this, GetPosition));
		outputs.Add("rot", new Vector3OutHook(this, GetRotation));
		outputs.Add("scale", new Vector3OutHook(this, GetScale));
		
		outputs.Add("locPos", new Vector3OutHook(this, GetLocalPosition));
		outputs.Add("locRot", new Vector3OutHook(this, GetLocalRotation));
		outputs.Add("locScale", new Vector3OutHook(this, GetLocalScale));
		
		outputs.Add("active", new BoolOutHook(this, GetActive));
	}
	
	/// <summary>
	/// Overridden as empty: no hook is marked Required and the base check is not run.
	/// </summary>
	public override void CheckRequirements() {
	}
	
	private Vector3 GetPosition(NodeHookBase hook) {
		return Obj.transform.position;
	}
	
	/// <summary>
	/// Euler angles come back in 0..360, so a rotation set as (0,-90,0) reads back as (0,270,0).
	/// </summary>
	private Vector3 GetRotation(NodeHookBase hook) {
		return Obj.transform.rotation.eulerAngles;
	}
	
	/// <summary>
	/// Reads lossyScale, the world scale including parents, while the scale setter converts through
	/// the world-to-local matrix.
	/// </summary>
	private Vector3 GetScale(NodeHookBase hook) {
		return Obj.transform.lossyScale;
	}
	
	private Vector3 GetLocalPosition(NodeHookBase hook) {
		return Obj.transform.localPosition;
	}
	
	private Vector3 GetLocalRotation(NodeHookBase hook) {
		return Obj.transform.localRotation.eulerAngles;
	}
	
	private Vector3 GetLocalScale(NodeHookBase hook) {
		return Obj.transform.localScale;
	}
	
	private bool GetActive(NodeHookBase hook) {
		return Obj.activeSelf;
	}
	
	private void SetPosition(Vector3 pos, NodeHookBase hook) {
		Obj.transform.position = pos;
	}
	
	private void SetRotation(Vector3 rot, NodeHookBase hook) {
		Obj.transform.rotation = Quaternion.Euler(rot);
	}
	
	private void SetScale(Vector3 scale, NodeHookBase hook) {
		// The incoming scale is passed through the world-to-local matrix as a vector, so the
		// object's own translation does not feed into the result.
		Obj.transform.localScale = Obj.transform.worldToLocalMatrix.MultiplyVector(scale);
	}
	
	private void SetLocalPosition(Vector3 locPos, NodeHookBase hook) {
		Obj.transform.localPosition = locPos;
	}
	
	private void SetLocalRotation(Vector3 locRot, NodeHookBase hook) {
		Obj.transform.localRotation = Quaternion.Euler(locRot);
	}
	
	private void SetLocalScale(Vector3 locScale, NodeHookBase hook) {
		Obj.transform.localScale = locScale;
	}
	
	private void SetActive(bool active, NodeHookBase hook) {
		Obj.SetActive(active);
	}
	
	public override Object GetAssetReference() {
		return Obj;
	}
	
	/// <summary>
	/// The base Update is not called, so values refresh only when autoUpdate is set.
	/// </summary>
	public override void Update () {
		if (autoUpdate)
			UpdateValues();
	}
}
