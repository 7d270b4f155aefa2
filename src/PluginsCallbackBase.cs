using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// Receives the native plugins' callbacks (the plugins send them by name to their message
// target) and hands them on to what the app registered for them.
public abstract class PluginsCallbackBase : MonoBehaviour, IPluginCallbackReceiver
{
	readonly Dictionary<int, Action<string>> urlHandlers = new Dictionary<int, Action<string>>();

	// Keeps the handler for the id the plugin gave to a url pattern; a later registration under
	// the same id replaces it.
	public void registerURLHandler(int handlerID, Action<string> handler)
	{
		urlHandlers[handlerID] = handler;
	}

	public void alertViewClickedButton(string buttonIndex)
	{
		Utilities.Log.Debug("Plugins Callback: Alert View Clicked Button: " + buttonIndex);
	}

	public void alertPromptEnteredText(string text)
	{
		Utilities.Log.Debug("Plugins Callback: Alert Prompt Entered Text: " + text);
	}

	public void alertPromptCancelled(string message)
	{
		Utilities.Log.Debug("Plugins Callback: Alert Prompt Cancelled: " + message);
	}

	public void webViewClosed(string outsideEventId)
	{
		Utilities.Log.Debug("Plugins Callback: Web View Closed: " + outsideEventId);
	}

	public void mailComposerFinishedWithResult(string result)
	{
		Utilities.Log.Debug("Plugins Callback: Mail Composer Finished: " + result);
	}

	public void smsComposerFinishedWithResult(string result)
	{
		Utilities.Log.Debug("Plugins Callback: SMS Composer Finished: " + result);
	}

	// Ends the share event the panel was opened for: logged with the service the user picked, or
	// dropped when nothing was shared (empty service).
	public void sharePanelClosed(string result)
	{
		string[] values = null;

		if (!string.IsNullOrEmpty(result))
		{
			try
			{
				values = JsonConvert.DeserializeObject<string[]>(result);
			}
			catch (JsonException)
			{
			}
		}

		int eventId;

		if (values == null || values.Length < 2 || !int.TryParse(values[1], out eventId))
		{
			Utilities.Log.Warning("Plugins Callback: Share Panel Closed: Unexpected result: " + result);
			return;
		}

		// -1: no share event was started for this panel.
		if (eventId < 0)
		{
			return;
		}

		if (string.IsNullOrEmpty(values[0]))
		{
			Utilities.Core.CancelShareEvent(eventId);
		}
		else
		{
			Utilities.Core.LogShareEventEnded(eventId, values[0]);
		}
	}
}
