/*
 * Moves a list of logic values to and from Unity's PlayerPrefs store, or removes them, depending
 * on the chosen option. Fire first requires a project name and a non-empty list, then makes one
 * pass over the list. Saving and deleting end with PlayerPrefs.Save so the changes are written
 * out, while reading only copies stored values into the logic values. Each entry's store key joins
 * the project name, the entry key and a fixed suffix. Entries with a missing key, or a missing
 * value when saving or reading, are logged and skipped without stopping the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves, reads or deletes logic values in the player preferences.
/// </summary>
public abstract class ValuePlayerPrefsReactorImpl : FireReactorBase
{
	// Private
	private string suffix = "Exb";

	// Public
	public SaveOptions saveOption;

	/// <summary>
	/// This is part of every store key, so values saved under one project name are not read or
	/// deleted under another.
	/// </summary>
	[SerializeField]
	public string projectName;

	[SerializeField]
	public List<SaveValueLogicInformation> valueList;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{
		if(string.IsNullOrEmpty(projectName))
		{
			Debug.LogError("The project name is null or empty in  [ " + GetInstanceID() + " ] ");
			return;
		}

		if(valueList.Count == 0)
		{
			Debug.LogError("The \"Value List\" is empty in  [ " + GetInstanceID() + " ] ");
			return;
		}

		// An option outside the three listed does nothing.
		switch(saveOption)
		{
		case SaveOptions.Save :
			SaveList();
			break;
		case SaveOptions.Read :
			ReadList();
			break;
		case SaveOptions.Delete :
			DeleteList();
			break;
		}
	}

	void SaveList()
	{
		for(int i = 0; i < valueList.Count; i++)
		{
			if(string.IsNullOrEmpty(valueList[i].key) || valueList[i].ValueData == null)
			{
				Debug.LogError("The Key and/or Value Data  are null or empty in Value List position " + i + " with the ID  [ " + GetInstanceID() + " ] ");
				continue;
			}

			SaveValueBasedOnType(i);
		}

		PlayerPrefs.Save();
	}

	void ReadList()
	{
		for(int i = 0; i < valueList.Count; i++)
		{
			if(string.IsNullOrEmpty(valueList[i].key) || valueList[i].ValueData == null)
			{
				Debug.LogError("The Key and/or Value Data  are null or empty in Value List position " + i + " with the ID  [ " + GetInstanceID() + " ] ");
				continue;
			}

			StoreValueBasedOnType(i);
		}
	}

	void DeleteList()
	{
		for(int i = 0; i < valueList.Count; i++)
		{
			// Deleting needs only the key, so entries without value data are still removed.
			if(string.IsNullOrEmpty(valueList[i].key))
			{
				Debug.LogError("The Key is null or empty in Value List position " + i + " with the ID  [ " + GetInstanceID() + " ] ");
				continue;
			}


			// With project name Demo and entry key Score, the removed store key is DemoScoreExb.
			PlayerPrefs.DeleteKey(projectName + valueList[i].key + suffix);
		}

		PlayerPrefs.Save();
	}

	void SaveValueBasedOnType(int position)
	{
		if(valueList[position].ValueData is BoolLogicBase)
		{
			if((bool)valueList[position].ValueData.GetValue())
			{
				// Bools are stored as ints, with true as 1 and false as 0, which is the form that
				// reading expects.
				PlayerPrefs.SetInt(projectName + valueList[position].key + suffix, 1);
			}else
			{
				PlayerPrefs.SetInt(projectName + valueList[position].key + suffix, 0);
			}
		}else if(valueList[position].ValueData is FloatLogicBase)
		{
			PlayerPrefs.SetFloat(projectName + valueList[position].key + suffix, (float)valueList[position].ValueData.GetValue());
		}else if(valueList[position].ValueData is IntLogicBase)
		{
			PlayerPrefs.SetInt(projectName + valueList[position].key + suffix, (int)valueList[position].ValueData.GetValue());
		}else if(valueList[position].ValueData is StringLogicBase)
		{
			PlayerPrefs.SetString(projectName + valueList[position].key + suffix, valueList[position].ValueData.GetValueAsString());
		}else
		{
			Debug.LogError("Unknown Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
		}
	}

	void StoreValueBasedOnType(int position)
	{
		// A missing key leaves the logic value as it was and logs only a warning, so a read can
		// also test whether a key exists.
		if(!PlayerPrefs.HasKey(projectName + valueList[position].key + suffix))
		{
			BehaviorBase.LogWarning("Ignore warning if you are checking to see if the key exist. " +
				"Otherwise, the key is not found either the Projet Name or the Key is not correct. This accured in Value List position " 
				+ position + " with the ID  [ " + GetInstanceID() + " ] ", null);
			return;
		}

		if(valueList[position].ValueData is BoolLogicBase)
		{
			// Exceptions from getting or setting are caught and logged as a type mismatch, so one
			// bad entry does not stop the remaining entries.
			try
			{
				if(PlayerPrefs.GetInt(projectName + valueList[position].key + suffix) == 1)
				{
					valueList[position].ValueData.SetValue(true);
				}else if(PlayerPrefs.GetInt(projectName + valueList[position].key + suffix) == 0)
				{
					valueList[position].ValueData.SetValue(false);
				}else
				{
					// Any stored int other than 0 or 1 is treated as a mismatch and leaves the
					// bool unchanged.
					Debug.LogError("Saved information does not match Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
				}
			}
			catch
			{
				Debug.LogError("Saved information does not match Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
			}
		}else if(valueList[position].ValueData is FloatLogicBase)
		{
			try
			{
				valueList[position].ValueData.SetValue(PlayerPrefs.GetFloat(projectName + valueList[position].key + suffix));
			}
			catch
			{
				Debug.LogError("Saved information does not match Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
			}
		}else if(valueList[position].ValueData is IntLogicBase)
		{
			try
			{
				valueList[position].ValueData.SetValue(PlayerPrefs.GetInt(projectName + valueList[position].key + suffix));
			}
			catch
			{
				Debug.LogError("Saved information does not match Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
			}
		}else if(valueList[position].ValueData is StringLogicBase)
		{
			try
			{
				valueList[position].ValueData.SetValue(PlayerPrefs.GetString(projectName + valueList[position].key + suffix));
			}
			catch
			{
				Debug.LogError("Saved information does not match Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
			}
		}else
		{
			Debug.LogError("Unknown Logic Value type in Value List position " + position +  " with the ID  [ " + GetInstanceID() + " ] ");
		}
	}

	/// <summary>
	/// One list entry: the key that, joined with the project name and suffix, names the stored
	/// value, and the logic value that is saved from it or read into it.
	/// </summary>
	[Serializable]
	public class SaveValueLogicInformation
	{
		[SerializeField]
		public string key;
		
		[SerializeField]
		public ValueLogicBase ValueData;
	}

	public enum SaveOptions
	{
		Save,
		Read,
		Delete
	}
}
