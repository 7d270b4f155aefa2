/*
 * Lists three kinds of outside event: a web page, a share panel and a video.
 */
namespace Utilities
{
    public enum OutsideEventType
    {
        WebPage,
        SharePanel,
        Video,
    }
}
