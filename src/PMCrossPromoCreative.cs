// One image of a promoted app: its link, its type and the chance that it is the one shown.
public class PMCrossPromoCreative
{
    public PMCrossPromoApplication app;
    public float chance;
    public string link;
    public PMCrossPromoCreativeType type;

    public string Id { get; set; }

    public PMCrossPromoCreative(PMCrossPromoApplication app, float chance, string link, PMCrossPromoCreativeType type)
    {
        this.app = app;
        this.chance = chance;
        this.link = link;
        this.type = type;
    }
}
