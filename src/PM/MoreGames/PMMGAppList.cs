// The games the More Games window offers, filled from the remote config: icons (mgAppList) and banners (mgBannerList).
using System.Collections.Generic;

namespace PM.MoreGames
{
    public static class PMMGAppList
    {
        public static List<PMMGAppInfo> mgAppList = new List<PMMGAppInfo>();
        public static List<PMMGAppInfo> mgBannerList = new List<PMMGAppInfo>();
    }
}
