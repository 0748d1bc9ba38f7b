// A running activity of one provider (PMActivityTracker.StartTrackPluginActivityAndGetId), known by the provider's tag.
public class PMPluginActivity : PMActivity
{
	private string pluginTag;

	public PMPluginActivity(PMActivityType activityType, string pluginTag) : base(activityType)
	{
		this.pluginTag = pluginTag;
	}

	public string PluginTag
	{
		get { return this.pluginTag; }
	}
}
