// The kind of a plugin activity that PMActivityTracker keeps while it runs.
public enum PMActivityType
{
	interstitial,
	video,
	banner,
	more_games
}
