// The rules a cross-promo campaign uses to pick the next app to promote (PMCrossPromoCampaign.logicModule).
public interface IPMCrossPromoLogic
{
    void AddApplication(PMCrossPromoApplication app);
    void CrossPromoWasClicked(PMCrossPromoApplication app);
    bool CanShowApp(PMCrossPromoApplication app);
    PMCrossPromoApplication GetNextApp();
    PMCrossPromoApplication GetNextAppWithVideoAd();
    PMCrossPromoApplication GetNextAppWithBanner(PMCrossPromoApplication lastApp);
    PMCrossPromoApplication GetNextAppWithScreenAd();
}
