using PathologicalGames;

// The app's JSON, written and read by the rules it is written in (JsonRules, shared with the
// JSONSerializer that loads behaviour trees): public members and non-public fields, private
// setters, "#type" class names on values whose class differs from their slot's type, enums by
// name. Errors are thrown to the caller.
public class SerializationHandler : ISerializationHandler
{
	public string Serialize(object data, bool indented)
	{
		return JsonRules.Serialize(data, indented);
	}

	public T Deserialize<T>(string json)
	{
		return JsonRules.Deserialize<T>(json);
	}
}
