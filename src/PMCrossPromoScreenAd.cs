// A cross-promo image placed over the game: position and height as fractions of the screen, and its alignment.
using UnityEngine;

public class PMCrossPromoScreenAd : PMCrossPromoCreative
{
    public Vector2 positionPercentage;
    public float heightPercentage;
    public PMCrossPromoCreativeAligment aligment;

    public PMCrossPromoScreenAd(PMCrossPromoApplication app, float chance, string link, PMCrossPromoCreativeType type, Vector2 positionPercentage, float heightPercentage, PMCrossPromoCreativeAligment aligment)
        : base(app, chance, link, type)
    {
        this.positionPercentage = positionPercentage;
        this.heightPercentage = heightPercentage;
        this.aligment = aligment;
    }
}
