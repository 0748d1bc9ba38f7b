// Where an app was shown or requested, as PMActivityTracker counts it; all means every kind.
public enum PMImpressionType
{
    all,
    interactive_icon,
    cross_promo_interstitial,
    cross_promo_banner,
    more_games_icon,
    more_games_banner,
    screen_ad
}
