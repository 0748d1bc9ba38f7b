// Tracking events of a video provider, each with its tag (and the variant for a request).
public interface IVideoTracking
{
    event AdActionString VideoCachedSuccessfulEvent;
    event AdActionString VideoCachedFailEvent;
    event AdActionString VideoClickEvent;
    event AdActionString VideoDisplayEvent;
    event AdActionDoubleString GetVideoRequestEvent;
}
