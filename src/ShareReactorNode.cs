/*
 * Opens the handler's share panel when "react" fires, with a message, an optional subject and
 * either a string or a URL. CheckRequirements makes the URL and string inputs exclusive, since
 * hooking one disables the other. React picks the payload in a fixed order and calls
 * ShowSharePanel at most once. It logs an error when no call was made.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ShareReactorNode : BehaviorNode, iReactorNode 
{
	[JsonIgnore]
	const string URL_NAME            			= "URL";

	[JsonIgnore]
	const string INPUT_HOOKS_ERROR   			= "Input hooks not hooked in properly";

	public GlobalDataKeys.ShareType shareType;

	public ShareReactorNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		// Inputs
		inputs.Add("react", new ReactorHook(this, new Reaction(React)));

		inputs.Add("message", new StringInHook(this));
		inputs.Add("subject", new StringInHook(this));
		inputs.Add(URL_NAME, new StringInHook(this));
		inputs.Add("string", new StringInHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState   						= HookState.Required;

		inputs["message"].hookState 						= HookState.Required;
		inputs[URL_NAME].hookState  						= HookState.Required;
		inputs["string"].hookState 						= HookState.Required;

		// The subject is optional; when it is unhooked, React passes an empty subject.
		inputs["subject"].hookState 						= HookState.Enabled;

		if(inputs[URL_NAME].GetHook() != null)
		   inputs["string"].hookState 					= HookState.Disabled;

		if(inputs["string"].GetHook() != null)
		   inputs[URL_NAME].hookState 					= HookState.Disabled;

		base.CheckRequirements();
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		StringInHook messageHook       					= inputs["message"] as StringInHook;
		if(messageHook != null && messageHook.GetHook() != null)
		{
			string message 							= messageHook.GetValue();
			if(!string.IsNullOrEmpty(message))
			{
				StringInHook subjectHook            		= inputs["subject"] as StringInHook;
				string subject                  			= string.Empty;
				if(subjectHook != null && subjectHook.GetHook() != null)
				   subject            					= subjectHook.GetValue();

				StringInHook stringHook         			= inputs["string"] as StringInHook;
				// A hooked string input with a non-empty value wins and is shared with the final
				// flag set to true. An empty value falls through to the URL check.
				if(stringHook != null && stringHook.GetHook() != null)
				{
					string shareString             			= stringHook.GetValue();
					if(!string.IsNullOrEmpty(shareString))
					{
						tree.handler.ShowSharePanel(shareString, message, subject, shareType, true);
						return;
					}
				}

				StringInHook urlHook            			= inputs[URL_NAME] as StringInHook;
				// A hooked, non-empty URL is shared with the flag set to false. An unhooked URL
				// input still opens the panel, with an empty payload and the flag true.
				if(urlHook != null && urlHook.GetHook() != null)
				{
					string url                  			= urlHook.GetValue();
					if(!string.IsNullOrEmpty(url))
					{
						tree.handler.ShowSharePanel(url, message, subject, shareType, false);
						return;
					}
				}
				else 
				{
					tree.handler.ShowSharePanel(string.Empty, message, subject, shareType, true);
					return;
				}
			}
		}

		// Reached when the message is unhooked or empty, or when a hooked URL yields an empty
		// value.
		Debug.LogError(INPUT_HOOKS_ERROR);

	}
}
