/*
 * Collects the target's direct children whose names start with prefixString, optionally ignoring
 * case, and returns them as a list through the objectList output on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class ObjectsByPrefixNode : BehaviorNode, iObjectNode
{	
	[JsonIgnore]
	private const string PREFIX_STRING_WARNING = "Prefix string is not assigned correctly";
	
	[JsonIgnore]
	private const string TARGET_NULL_WARNING = "Target is null";
	
	public string prefixString;
	
	public bool ignoreCase = false;
	
	public ObjectsByPrefixNode ()
	{}
	
	protected override void SetupHooks() 
	{
		base.SetupHooks();
		
		outputs.Add("objectList", new ObjectListOutHook(this, GetObjects));
	}
	
	public override void CheckRequirements() 
	{
		outputs["objectList"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}
	
	public List<GameObject> GetObjects ()
	{
		GameObject target = tree.handler.GetTarget();
		List<GameObject> params_ = new List<GameObject>();
		
		if(target != null)
		{
			
			// Iterating a Transform visits only its immediate children, not the target itself or
			// deeper descendants.
			foreach(Transform child in target.transform)
			{
				// A null or empty prefix logs a warning once per child and adds nothing, so the
				// list comes back empty.
				if(!string.IsNullOrEmpty (prefixString))
				{
					if(!ignoreCase)
					{
						if(child.name.StartsWith(prefixString) && !params_.Contains (child.gameObject))
						{
							params_.Add(child.gameObject);
						}
					}
					
					else
					{
						// Uses an ordinal ignore-case comparison, while the case-sensitive branch
						// uses the culture-aware StartsWith overload.
						if(child.name.StartsWith(prefixString, StringComparison.OrdinalIgnoreCase) && !params_.Contains (child.gameObject))
						{
							params_.Add(child.gameObject);
						}
					}
				}
				else
				{
					Debug.LogWarning (PREFIX_STRING_WARNING);
				}
			}
				
		}
		
		else
		{
			Debug.LogWarning (TARGET_NULL_WARNING);
		}
		
		// An empty list, never null, is returned on every failure path.
		return params_;
	}
}
