/*
 * Finds one object in the target's hierarchy by exact name, or by name prefix when checkPrefix is
 * set, and serves it through the object output on demand.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class GetObjectByNameNode : BehaviorNode, iObjectNode
{
	[JsonIgnore]
	private const string TARGET_NULL_ERROR = "Target is null";
	
	[JsonIgnore]
	private const string OBJECT_NOT_FOUND_WARNING = "No object not found with provided string: ";
	
	public bool checkPrefix = false; 
	
	public string objectNameOrPrefix = string.Empty;
	
	public GetObjectByNameNode()
	{}
	
	protected override void SetupHooks() 
	{
		base.SetupHooks();
		
		outputs.Add("object", new ObjectOutHook(this, GetObjectByName));
	}
	
	public override void CheckRequirements() 
	{
		outputs["object"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}
	
	public GameObject GetObjectByName ()
	{
		GameObject target = tree.handler.GetTarget();
		
		if(target != null)
		{
			// The search covers the whole hierarchy under the target's root, inactive objects
			// included, with the root itself first; the first match wins, so duplicate names yield
			// only the first one found.
			Transform[] scene = target.transform.root.gameObject.GetComponentsInChildren<Transform>(true);
			
			foreach(Transform child in scene)
			{
				if(checkPrefix)
				{
					if(child.gameObject.name.StartsWith (objectNameOrPrefix))
					{
						return child.gameObject;
					}
				}
				
				else if(child.gameObject.name == objectNameOrPrefix)
				{
					return child.gameObject;
				}
			}
			
			// Logs and falls through to null when no child matches.
			Debug.LogWarning (OBJECT_NOT_FOUND_WARNING + objectNameOrPrefix);
		}
		
		else
		{
			Debug.LogError (TARGET_NULL_ERROR);
		}
		
		return null;
	}
}
