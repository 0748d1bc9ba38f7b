// Stand-in for android.app.Application (the activity's application context): its files and cache folders,
// which are this machine's data folders that the engine stand-in gives the game.
namespace android.app
{
    public class Application
    {
        public java.io.File getFilesDir()
        {
            return new java.io.File(UnityEngine.Application.persistentDataPath);
        }

        public java.io.File getCacheDir()
        {
            return new java.io.File(UnityEngine.Application.temporaryCachePath);
        }
    }
}
