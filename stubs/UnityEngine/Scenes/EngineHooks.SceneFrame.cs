// Stand-in for the part of Unity's frame that finishes web requests and loads or unloads scenes, before Start and Update.
namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void SceneFrame()
        {
            WWW.Frame();
            SceneManagement.SceneManager.Frame();
        }

        static partial void ResetState()
        {
            SceneManagement.SceneManager.Reset();
            WWW.Reset();
        }
    }
}
