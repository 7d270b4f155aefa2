/// <summary>
/// A method that takes any object and returns its serialized string.
/// </summary>
public delegate string SerializationDelegate(object data);
