/*
 * Keeps one value in Unity's PlayerPrefs and exposes it as a graph node. Value input hooks write a
 * string, int, float, bool or Vector3 and save straight away, and output hooks read the same key
 * back, returning a zero or empty default when nothing is stored. Every key is built from
 * projectName, key and suffix, so the projectName input has to arrive before a value input for the
 * write to land under the prefixed key. CheckRequirements narrows the node to one value input and
 * one output once they are connected.
 */
using UnityEngine;
using Newtonsoft.Json;

public class PlayerPreferencesNode : BehaviorNode, iValueNode
{
	/*
	 * public props and methods
	 */
	public string key = string.Empty;

	/*
	 * private/protected members and methods
	 */
	[JsonIgnore]
	private const string BOOL_CONVERT_ERROR = "Cannot convert the retrieved value from PlayerPrefs to boolean";
	[JsonIgnore]
	private string projectName = string.Empty;
	[JsonIgnore]
	private string suffix = "Exb";

	[JsonIgnore]
	private string PlayerPrefKey { get { return string.Format ("{0}{1}{2}", projectName, key, suffix); } }
	[JsonIgnore]
	private string[] PlayPrefVec3Key {
		get {
			string[] key = new string[3];
			key[0] = string.Format ("{0}{1}.x{2}", projectName, this.key, suffix);
			key[1] = string.Format ("{0}{1}.y{2}", projectName, this.key, suffix);
			key[2] = string.Format ("{0}{1}.z{2}", projectName, this.key, suffix);
			return key;
		}
	}

	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		inputs.Add ("projectName" , new StringInHook (this, SetProjectName));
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

	public override void CheckRequirements ()
	{
		// Start with every input Required, then let connections narrow the set.
		foreach (NodeHookBase input in inputs.Values) {
			input.hookState = HookState.Required;
		}
		
		foreach (NodeHookBase input in inputs.Values) {
			// Each connected value input disables every other value input. projectName is skipped
			// on both sides, so it stays Required and can be connected alongside any value input.
			if (input != inputs["projectName"] && input.GetHook() != null) {
				foreach (NodeHookBase anotherInput in inputs.Values) {
					if (anotherInput != input && anotherInput != inputs["projectName"]) {
						anotherInput.hookState = HookState.Disabled;
					}
				}
			}
		}
		
		foreach (NodeHookBase output in outputs.Values) {
			output.hookState = HookState.Required;
		}
		
		// Same narrowing for outputs, with no exception: a connected output disables all the
		// others.
		foreach (NodeHookBase output in outputs.Values) {
			if (output.GetHook() != null) {
				foreach (NodeHookBase anotherOutput in outputs.Values) {
					if (anotherOutput != output) {
						anotherOutput.hookState = HookState.Disabled;
					}
				}
			}
		}
		
		base.CheckRequirements ();
	}

	private void DeleteKeyIfAlreadyPresent (string ppKey)
	{
		// Removes whatever entry sits under the key, whatever type it was written as, before the
		// typed Set call writes the new one.
		if (PlayerPrefs.HasKey(ppKey))
		{
			PlayerPrefs.DeleteKey(ppKey);
		}
	}
	
	private void SetProjectName (string newValue, NodeHookBase hook)
	{
		// Only changes the key used by later reads and writes; values already saved under the old
		// prefix stay where they are.
		projectName = newValue; 
	}
	
	private void SetString (string newValue, NodeHookBase hook)
	{
		DeleteKeyIfAlreadyPresent(PlayerPrefKey);
		PlayerPrefs.SetString(PlayerPrefKey, newValue);
		// Save writes the change to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}
	
	private void SetInt (int newValue, NodeHookBase hook)
	{
		DeleteKeyIfAlreadyPresent(PlayerPrefKey);
		PlayerPrefs.SetInt(PlayerPrefKey, newValue);
		PlayerPrefs.Save();
	}
	
	private void SetFloat (float newValue, NodeHookBase hook)
	{
		DeleteKeyIfAlreadyPresent(PlayerPrefKey);
		PlayerPrefs.SetFloat(PlayerPrefKey, newValue);
		PlayerPrefs.Save();
	}
	
	private void SetBool (bool newValue, NodeHookBase hook)
	{
		DeleteKeyIfAlreadyPresent(PlayerPrefKey);
		// Booleans are stored as int 1 or 0, and GetBool turns them back.
		if (newValue)
		{
			PlayerPrefs.SetInt(PlayerPrefKey, 1);
		}
		else
		{
			PlayerPrefs.SetInt(PlayerPrefKey, 0);
		}
		PlayerPrefs.Save();
	}
	
	private void SetVector3 (Vector3 newValue, NodeHookBase hook)
	{	
		int counter = 0;
		foreach (string key in PlayPrefVec3Key)
		{
			DeleteKeyIfAlreadyPresent(key);
			// counter walks components 0, 1, 2 of the vector, matching the x, y, z order of the
			// keys.
			PlayerPrefs.SetFloat(key, newValue[counter++]);
		}
		PlayerPrefs.Save();
	}

	//public props and methods are below
	public string GetString (NodeHookBase hook)
	{		
		// An absent key returns the given default here and in the other getters: an empty string,
		// 0 or 0f.
		return PlayerPrefs.GetString(PlayerPrefKey, string.Empty);
	}
	
	public int GetInt (NodeHookBase hook)
	{
		return PlayerPrefs.GetInt(PlayerPrefKey, 0);
	}
	
	public float GetFloat (NodeHookBase hook)
	{
		return PlayerPrefs.GetFloat(PlayerPrefKey, 0);
	}
	
	public bool GetBool (NodeHookBase hook)
	{
		try
		{
			// Any nonzero stored int reads as true, and a missing key reads as 0 and so as false.
			return System.Convert.ToBoolean(PlayerPrefs.GetInt(PlayerPrefKey, 0));
		}
		catch(System.Exception ex)
		{
			Debug.LogError(string.Format("{0}: {1}\n{2}", BOOL_CONVERT_ERROR, ex.Message, ex.StackTrace));
		}
		return false;
	}
	
	public Vector3 GetVector3 (NodeHookBase hook)
	{
		// Each component falls back to 0 on its own, so a partly stored vector comes back with
		// zeros where keys are missing.
		return new Vector3(PlayerPrefs.GetFloat(PlayPrefVec3Key[0], 0),
		                   PlayerPrefs.GetFloat(PlayPrefVec3Key[1], 0),
		                   PlayerPrefs.GetFloat(PlayPrefVec3Key[2], 0));
	}
}
