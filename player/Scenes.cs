// Registers the scenes and prefabs the game loads; each is built in code as its scene file would hold it.
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterScene(LevelManager.mainSceneName, MainScene.Build);
        Levels.Register();
        Prefabs.Register();
    }
}
