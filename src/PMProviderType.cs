// A provider's kind as the config and PMSerializer name it.
public enum PMProviderType
{
    ads,
    analytics,
    social,
    store,
    utility
}
