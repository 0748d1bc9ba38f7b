/*
 * A popup shown before an in-app purchase, with a Buy button and a "No, thanks" button, driven by
 * remote parameters. Initialize applies the configuration if PluginManager is ready and applies it
 * again on each ConfigurationWasChangedEvent. When USE_PRE_IAP_POPUP is "TRUE" in any case, the
 * title and text templates are loaded. ShowPopup fills in the templates and opens the popup, and
 * clicks report the stored in-app id through BuyInappEvent or CancelBuyInappEvent.
 */
using UnityEngine;

public class PreIAPPopup : PMPopup
{
    private bool shouldBeUsed;

    private string inapp;
    public AdActionString BuyInappEvent;
    public AdActionString CancelBuyInappEvent;    

    public bool ShouldBeUsed {
        get { return shouldBeUsed; }
    }

    private string title;
    private string text;

    public override void Initialize(Transform parent) {
        base.Initialize(parent);
        
        if (PluginManager.IsPluginManagerReady) {
            SetConfiguration();
        }
        PlatformPluginManager.ConfigurationWasChangedEvent += SetConfiguration;
    }

    private void SetConfiguration() {
        if (PluginManager.GetRemoteParameter("USE_PRE_IAP_POPUP").ToUpper() == "TRUE") {
            title = PluginManager.GetRemoteParameter("PRE_IAP_POPUP_TITLE");
            text = PluginManager.GetRemoteParameter("PRE_IAP_POPUP_TEXT");
            // The click handler is added only on a change from not-used to used, so repeated
            // configuration changes while enabled don't stack handlers.
            if (!shouldBeUsed) {
                ClickButtonEvent += (button) => {
                    // Any button other than "Buy" is treated as a cancel.
                    if (button == "Buy") {
                        if (BuyInappEvent != null) {
                            BuyInappEvent(inapp);
                        }
                    } else {
                        if (CancelBuyInappEvent != null) {
                            CancelBuyInappEvent(inapp);
                        }
                    }
                };
            }
            shouldBeUsed = true;
        } else {
            shouldBeUsed = false;
        }
    }

    public void ShowPopup(string inapp, 
                          string iapName, string iapDescription, string iapPrice) {
        this.inapp = inapp;
        
        string formatedTitle = title;
        string formatedText = text;
        
        // Replace tags with IAP strings.
        formatedTitle = formatedTitle.Replace("[NAME]", iapName);
        // For example, "Buy [NAME] for [PRICE]" with "Gems" and "$0.99" becomes "Buy Gems for
        // $0.99".
        formatedText = formatedText.Replace("[NAME]", iapName);
        
        formatedTitle = formatedTitle.Replace("[DESCRIPTION]", iapDescription);
        formatedText = formatedText.Replace("[DESCRIPTION]", iapDescription);
        
        formatedTitle = formatedTitle.Replace("[PRICE]", iapPrice);
        formatedText = formatedText.Replace("[PRICE]", iapPrice);

        StartPMPopup (formatedTitle, formatedText, new string[] {"Buy", "No, thanks"});
    }



}
