// The plugin manager under the name FastHash calls it by (PM.Utils.PluginManager): the same static
// members, reached through the global PluginManager it derives from.
namespace PM.Utils
{
    public class PluginManager : global::PluginManager
    {
    }
}
