// A provider's priority as the config and PMSerializer name it.
public enum PMProviderPriority
{
    high,
    normal,
    low
}
