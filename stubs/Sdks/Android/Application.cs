// Stand-in for android.app.Application (the activity's application context): its files folders,
// which are this machine's data folders that the engine stand-in gives the game.
namespace android.app
{
    public class Application
    {
        public java.io.File getFilesDir()
        {
            return new java.io.File(UnityEngine.Application.persistentDataPath);
        }

        // Android's signature takes a type (a sub-folder, or null). PMUtils.TemporaryCachePath calls it with
        // no argument, which finds no method here, as it would on a device.
        public java.io.File getExternalFilesDir(string type)
        {
            string path = UnityEngine.Application.persistentDataPath;
            return new java.io.File(type == null ? path : System.IO.Path.Combine(path, type));
        }
    }
}
