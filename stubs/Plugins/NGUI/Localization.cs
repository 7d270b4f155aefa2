// Stand-in for NGUI: Localization (the loaded key/value dictionary of the current language) and UILocalize (a label's text by key).
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
	static readonly HashSet<string> reported = new HashSet<string>();
	static string mLanguage;

	public static string[] knownLanguages { get { return new List<string>(languages.Keys).ToArray(); } }

	// Switching to a loaded language re-localizes what shows.
	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			Broadcast();
		}
	}

	// Loads (or replaces) a language's dictionary and makes it the current one.
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		languages[languageName] = dictionary != null ? new Dictionary<string, string>(dictionary) : new Dictionary<string, string>();
		reported.Clear();
		mLanguage = languageName;
		Broadcast();
	}

	static Dictionary<string, string> Current
	{
		get
		{
			if (mLanguage != null && languages.TryGetValue(mLanguage, out Dictionary<string, string> d)) return d;
			return null;
		}
	}

	public static bool Exists(string key)
	{
		Dictionary<string, string> d = Current;
		return key != null && d != null && d.ContainsKey(key);
	}

	// The text of the key in the current language; the key itself when it has none.
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		Dictionary<string, string> d = Current;
		if (d != null && d.TryGetValue(key, out string value)) return value;
		if (reported.Add(key)) Debug.LogWarning("Localization key not found: '" + key + "' for language " + mLanguage);
		return key;
	}

	static void Broadcast()
	{
		foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>()) loc.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
	}
}

// Puts the localized text of its key on the UILabel of its object when enabled and when the language changes.
public class UILocalize : MonoBehaviour
{
	public string key;

	[System.NonSerialized] bool mStarted;

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UILabel label = GetComponent<UILabel>();
			if (label != null) label.text = value;
		}
	}

	void OnEnable()
	{
		if (mStarted) OnLocalize();
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnLocalize()
	{
		// Without a key, the label's own text is the key.
		if (string.IsNullOrEmpty(key))
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null) key = label.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
