/*
 * Defines a delegate that builds and returns an object from a variable list of arguments.
 */
namespace Newtonsoft.Json.Serialization
{
	public delegate object ObjectConstructor<T>(params object[] args);
}
