// A provider that shows and hides a banner at a screen position.
public interface IBannerProvider
{
    bool IsBannerShowed { get; }
    bool IsBannerEnable { get; set; }
    event AdActionString ClickOnBannerEvent;
    event AdAction BannerHideEvent;
    event AdAction BannerIsNotShownEvent;
    bool ShowBanner(BannerPosition bannerPosition);
    bool HideBanner();
}
