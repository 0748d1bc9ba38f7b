// Cross-promo config codes: a creative's type, a screen ad's alignment, an app's display frequency.
public enum PMCrossPromoCreativeType
{
    fullscreen = 1,
    rect = 2,
    banner = 3,
    screenAd = 4
}

public enum PMCrossPromoCreativeAligment
{
    left,
    center,
    right
}

public enum PMCrossPromoFrequention
{
    everytime = 0,
    once_per_session = 1,
    once_per_day = 2,
    once_per_week = 3,
    once_per_specified_time = 4
}
