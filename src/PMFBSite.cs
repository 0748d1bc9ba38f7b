// The Facebook pages FacebookProvider.FacebookLike can open.
public enum PMFBSite
{
    hungry_bear_melvidex_games
}
