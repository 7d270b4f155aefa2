/*
 * Assigns a material to the Renderer of the node's object when "react" fires. The "mat" input
 * pushes its material through SetMaterial, which keeps it only when it is not null. React applies
 * whichever material was kept last.
 */
using UnityEngine;

public class SetMaterialNode : BehaviorNode, iReactorNode
{
	private const string errorString = "Material not set correctly";
	Material material            = null;

	public SetMaterialNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();	
		AddObjectInHook();
		inputs.Add("react", new ReactorHook(this, new Reaction(React)));
		inputs.Add("mat", new MaterialInHook(this, SetMaterial));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState          				= HookState.Required;
		inputs["react"].hookState           				= HookState.Required;
		inputs["mat"].hookState             				= HookState.Required;
		
		base.CheckRequirements();
	}


	void SetMaterial(Material mat, NodeHookBase hook)
	{
		// If the "mat" hook is missing or the material is null, the method logs an error and
		// leaves the stored material unchanged.
		if(inputs["mat"] != null)
		{
			if(mat == null)
			{
				Debug.LogError(errorString);
				return;
			}
		}
		else 
		{
			Debug.LogError(errorString);
			return;
		}

		material = mat;

	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		// If no material has been stored yet, React logs an error and does not touch the renderer.
		if(material != null)
		{
			Renderer rend = Object.GetComponent<Renderer>();
			if(rend != null)
			{
				rend.material = material;
			}
			else
			{
				Debug.LogError("The object " + Object.name + " does not have a renderer component.");
			}
		}
		else 
		{
			Debug.LogError("The material hook does not have a proper material type.");
		}

	}
	
}
