/*
 * Lists four transition styles, and None is the default zero value.
 */
namespace Targets.Chapters.Data
{
    public enum TransitionType
    {
        None,
        Slide,
        Scale,
        Flip
    }
}
