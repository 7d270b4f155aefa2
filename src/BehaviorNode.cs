/*
 * Base for behavior nodes, with empty lifecycle hooks for subclasses to override. It also has an
 * Alive switch that runs Activate or Deactivate, and helpers over the inputs dictionary. The
 * runtime state is marked JsonIgnore, so it is not serialized with the node.
 */
using UnityEditor;
using UnityEngine;

using System;

using Newtonsoft.Json;

public abstract class BehaviorNode : BehaviorTreeNode
{
    [JsonIgnore]
    private bool alive = false;

    [JsonIgnore]
    public bool Alive
    {
        get { return alive; }
        set
        {
            // Only a real change runs a hook, so setting the same value twice does nothing. The
            // hook runs before the flag flips, so Alive still reads the old value inside Activate
            // and Deactivate.
            if (alive != value)
            {
                if (value == true)
                {
                    Activate();
                    alive = true;
                }
                else
                {
                    Deactivate();
                    alive = false;
                }
            }
        }
    }

    public BehaviorNode()
	{

    }

    public BehaviorNode(Rect rect): base(rect)
	{

    }

	public virtual void Update()
	{
    }

	public virtual void LateUpdate()
	{

	}

	public virtual void Reset()
	{

	}

	public virtual void OnDestroy()
	{

	}

    protected virtual void Activate()
    {

    }

    protected virtual void Deactivate()
    {

    }

    protected override void SetupHooks()
    {
        base.SetupHooks();
    }

    protected void AddObjectInHook()
    {
        inputs.Add("object", new ObjectInHook(this));
    }

    protected void UpdateValues()
    {
        foreach (NodeHookBase tmp in inputs.Values)
        {
            // Only inputs whose GetHook returns non-null are refreshed.
            if (tmp.GetHook() != null)
            {
                tmp.UpdateValue();
            }
        }
    }

    [JsonIgnore]
    GameObject obj = null;
	[JsonIgnore]
	public GameObject Object
	{
		get
		{
            if (!inputs.ContainsKey("object"))
                return null;

            // Once a non-null object is found it is cached, and later reads don't ask the hook
            // again. The cast relies on the "object" entry being the ObjectInHook that
            // AddObjectInHook adds.
            if (obj == null)
                obj = (inputs["object"] as ObjectInHook).GetObject();
			
            return obj;
        }
	}
}
