using Xunit;

// The main scene starts, the plugin manager gets ready and the level select board shows.
public class LaunchTests
{
    [Fact]
    public void TheGameLaunchesToTheLevelSelectWithThePluginManagerReady()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 2", "look");
        Assert.True(PluginManager.IsPluginManagerReady);
        Assert.Contains("boards: levelSelect", seen);
        Assert.Contains("text TextLevelName: Ocean", seen);
    }
}
