// How a video provider answers IsVideoAvailable: only after a successful CacheVideo, or at any time.
public enum PMVideoAvailability
{
    after_cache,
    instant
}
