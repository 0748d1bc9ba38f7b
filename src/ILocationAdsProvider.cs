// A provider that shows ads and more games for a named location of its own.
public interface ILocationAdsProvider
{
    bool ShowAdWithLocation(string locationName);
    bool ShowMoreGamesWithLocation(string locationName);
}
