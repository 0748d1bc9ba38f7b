// Stand-in for the BelteVia ad SDK's small types that src/BelteVia uses: the ad info and its states, the ad and
// session commands and states, the placement type and the per-platform settings objects.
namespace BelteVia.UnityPlugin
{
    public class BelteViaAdInfo
    {
        public enum AdInfoState
        {
            Init,
            Fetching,
            Fetched,
            No_Ad_Available,
            Fetch_Failed,
            Will_Show,
            Showing,
            Showing_User_Redirected,
            Show_Failed,
            Dismissed,
            Expired
        }

        public BelteViaAdInfo(string placementName, AdInfoState state, bool willPlayAudio, bool converted)
        {
            PlacementName = placementName;
            State = state;
            WillPlayAudio = willPlayAudio;
            Converted = converted;
        }

        public string PlacementName { get; private set; }
        public AdInfoState State { get; private set; }
        public bool WillPlayAudio { get; private set; }
        public bool Converted { get; private set; }
    }

    public enum AdCommand
    {
        pubFetch,
        pubShow,
        sdkFetchComplete,
        sdkNoAdAvailable,
        sdkAdFetchFailed,
        sdkExpired,
        sdkShowing,
        sdkShowFailed,
        sdkUserRedirected,
        sdkDismissed
    }

    public enum SessionState
    {
        PreInit,
        InProgress,
        Complete
    }

    public enum SessionCommand
    {
        Initialize,
        InitComplete
    }

    // Placements are named by their ToString(); no named placement is used by the game.
    public enum BelteViaAdPlacement
    {
    }

    public class BelteViaAndroid
    {
        public bool enableLogging;
    }

    public class BelteViaiOS
    {
        public bool enableLogging;
    }
}
