// A provider that shows interstitial ads and a more-games page, each for a variant.
public interface IAdsProvider
{
    event AdAction AdFailEvent;
    event AdAction EndOfAdEvent;
    event AdAction EndOfMoreGamesEvent;
    bool ShowAd(string variant);
    bool ShowMoreGames(string variant);
}
