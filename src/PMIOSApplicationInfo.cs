// The registered-apps list of the iOS plugin: its update event, which the More Games window unsubscribes from on close.
public static class PMIOSApplicationInfo
{
    public static event PMAction RegisteredAppsUpdatedEvent;
}
