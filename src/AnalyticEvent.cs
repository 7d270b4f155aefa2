using System.Collections.Generic;
using Newtonsoft.Json;

// One analytics event. In JSON it reads {"event": name, "properties": data, "membership": ...},
// the form the analytics service takes; membership is kept so events saved to a file are
// replayed to the same implementations.
public class AnalyticEvent
{
	[JsonProperty("event")]
	public string name;

	[JsonProperty("properties")]
	public Dictionary<string, object> data;

	[JsonProperty("membership")]
	public AnalyticInterface membership;

	[JsonConstructor]
	private AnalyticEvent()
	{
		data = new Dictionary<string, object>();
	}

	public AnalyticEvent(string name, Dictionary<string, object> data, AnalyticInterface membership)
	{
		this.name = name;
		this.data = data ?? new Dictionary<string, object>();
		this.membership = membership;
	}

	// Adds the entries to the event's data; an entry with a key already there replaces it.
	public void AddData(Dictionary<string, object> moreData)
	{
		if (moreData == null)
		{
			return;
		}

		foreach (KeyValuePair<string, object> entry in moreData)
		{
			data[entry.Key] = entry.Value;
		}
	}
}
