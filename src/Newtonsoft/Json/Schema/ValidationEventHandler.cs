/*
 * Defines the handler signature, which takes a sender and validation event arguments.
 */
namespace Newtonsoft.Json.Schema
{
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
