/// <summary>
/// Base for tracked activities: each instance takes the next id from a static counter shared by all
/// subclasses, starting at 0, and caches its activity type's name as its ToString result on first
/// call.
/// </summary>
public abstract class PMActivity
{
	private static int idEmitter = 0;
	protected PMActivityType activityType;
	protected int activityId = 0;
	protected string toStringValue = null;
	public PMActivity(PMActivityType activityType)
	{
		this.activityType = activityType;
		this.activityId = PMActivity.idEmitter;
		PMActivity.idEmitter++;
	}

	public PMActivityType ActivityType
	{
		get { return this.activityType; }
	}

	public int ActivityId
	{
		get { return this.activityId; }
	}

	public override string ToString()
	{
		if (this.toStringValue == null)
		{
			this.toStringValue = this.activityType.ToString();
		}
		return this.toStringValue;
	}
}
