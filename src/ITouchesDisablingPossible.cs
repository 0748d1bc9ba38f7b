// A provider that asks the game to stop and restart taking touches while its ad is up.
public interface ITouchesDisablingPossible
{
    event AdAction TouchesEnableEvent;
    event AdAction TouchesDisableEvent;
}
