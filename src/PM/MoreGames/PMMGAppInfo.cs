// One game of the More Games window: its store id, its order (lower first) and what its icon or banner shows.
namespace PM.MoreGames
{
    public class PMMGAppInfo
    {
        public string appId;
        public int priority;
        public string name;
        public string iconUrl;
        public string bannerUrl;
        // The store page opened on a click.
        public string link;
    }
}
