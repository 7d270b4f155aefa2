/// <summary>
/// Converts objects to JSON text and back, optionally indented.
/// </summary>
public interface ISerializationHandler
{
	string Serialize(object data, bool indented);

	T Deserialize<T>(string json);
}
