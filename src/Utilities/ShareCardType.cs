/*
 * Lists two share kinds with lowercase names: app and content.
 */
namespace Utilities
{
    public enum ShareCardType
    {
        app,
        content
    }
}
