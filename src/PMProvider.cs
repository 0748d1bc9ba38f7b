// One provider entry of the plugin manager's config, as PMSerializer saves and reads it.
public class PMProvider
{
    public string tag;
    public string providerName;
    public string className;
    public PMProviderPriority priority;
    public PMProviderType type;
    public string[] keys;
    public string[] alternativeTag;
}
