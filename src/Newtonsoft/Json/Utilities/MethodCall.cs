/*
 * Defines a delegate that is invoked on a target with a variable list of arguments and returns a
 * TResult.
 */
namespace Newtonsoft.Json.Utilities
{
	internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
