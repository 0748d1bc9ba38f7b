namespace PM.RateThisApp
{
    /// <summary>
    /// Rate-this-app popup, the component of the Resources prefab "PluginManager/RTA". The player
    /// picks one to five stars or declines; a star choice raises RateThisAppSuccessEvent with the
    /// number of stars, anything else RateThisAppFailEvent.
    /// </summary>
    public class PMRTA : PMPopup
    {
        public static event AdAction RateThisAppFailEvent;
        public static event AdActionInt RateThisAppSuccessEvent;

        private static readonly string[] buttons = { "5 stars", "4 stars", "3 stars", "2 stars", "1 star", "Not now" };

        void Awake() {
            ClickButtonEvent += ButtonClicked;
        }

        public void ShowRTA() {
            StartPMPopup("Rate this app", "How many stars would you give it?", buttons);
        }

        /// <summary>
        /// The first button is five stars, the fifth is one star.
        /// </summary>
        private void ButtonClicked(string button) {
            int index = System.Array.IndexOf(buttons, button);
            if (index >= 0 && index < 5) {
                if (RateThisAppSuccessEvent != null) {
                    RateThisAppSuccessEvent(5 - index);
                }
            } else if (RateThisAppFailEvent != null) {
                RateThisAppFailEvent();
            }
        }
    }
}
