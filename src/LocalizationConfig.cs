using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Utilities;

/// <summary>
/// The app's localized texts: the shipped StreamingAssets/localText.json, or the server's texts at
/// the Identity's LocalizationURL, handed to NGUI's Localization in the device's language.
/// </summary>
public static class LocalizationConfig
{
	/// <summary>
	/// localText.json: {"languages": {"English": {"key": "text", ...}, ...}}, languages named as
	/// UnityEngine.SystemLanguage names them.
	/// </summary>
	public class Data
	{
		public Dictionary<string, Dictionary<string, string>> languages;

		/// <summary>
		/// Loads the texts and makes them current once they have arrived. The server's texts need
		/// the Identity and its LocalizationURL; without them the shipped texts are loaded.
		/// </summary>
		public static void LoadLocalization(bool fromServer)
		{
			if (fromServer)
			{
				Identity identity = ConfigurationManager.CurrentIdentity;

				if (identity != null && !string.IsNullOrEmpty(identity.LocalizationURL))
				{
					IOManager.GetServerLocalization(GotServerLocalization, IOManager.GetServerLocalizationPath());
					return;
				}

				Log.Debug("LocalizationConfig: LoadLocalization: No server localization URL, loading the local texts.");
			}

			// A null url makes the download manager read the shipped localText.json.
			IOManager.GetLocalization(GotLocalLocalization, null);
		}

		private static void GotServerLocalization(Data data, string url, string error)
		{
			// The texts already shown stay when the server's cannot be had.
			if (!string.IsNullOrEmpty(error) || data == null)
			{
				ErrorSystem.RaiseSoftError(new IOException(string.Format("LocalizationConfig: Got Server Localization: {0}: {1}", url, error ?? "no texts")));
				return;
			}

			data.Apply();
		}

		private static void GotLocalLocalization(Data data, string url, string error)
		{
			if (!string.IsNullOrEmpty(error) || data == null)
			{
				ErrorSystem.RaiseHardError(new IOException(string.Format("LocalizationConfig: Got Local Localization: {0}: {1}", url, error ?? "no texts")), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
				return;
			}

			data.Apply();
		}

		/// <summary>
		/// Makes the texts of the device's language current, or those of the first language listed
		/// when the device's is not there.
		/// </summary>
		private void Apply()
		{
			if (languages == null || languages.Count == 0)
			{
				ErrorSystem.RaiseSoftError(new InvalidDataException("LocalizationConfig: Apply: No languages in the texts."));
				return;
			}

			string language = Application.systemLanguage.ToString();

			if (!languages.ContainsKey(language))
			{
				foreach (string firstLanguage in languages.Keys)
				{
					language = firstLanguage;
					break;
				}
			}

			Log.Debug("LocalizationConfig: Apply: Language: " + language);

			Localization.Set(language, languages[language]);
		}
	}
}
