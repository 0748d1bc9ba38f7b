/// <summary>
/// Holds impression counters for one app id; every counter starts at zero.
/// </summary>
public class PMAppImpression
{
	public string appId;
	public int all;
	public int ii;
	public int cpInter;
	public int cpBanner;
	public int mgBanner;
	public int mgIcon;
	public int screenAd;

	public PMAppImpression (string appId)
	{
		this.appId = appId;
	}
}
