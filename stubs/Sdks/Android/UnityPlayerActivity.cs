// Stand-in for the game's Android activity (com.unity3d.player.UnityPlayerActivity, UnityPlayer.currentActivity):
// its package manager, application context and UI thread.
using UnityEngine;
using StandIns;

namespace com.unity3d.player
{
    public class UnityPlayerActivity
    {
        private readonly android.content.pm.PackageManager packageManager = new android.content.pm.PackageManager();
        private readonly android.app.Application application = new android.app.Application();

        public android.content.pm.PackageManager getPackageManager()
        {
            return packageManager;
        }

        public android.app.Application getApplicationContext()
        {
            return application;
        }

        // The UI thread is not Unity's thread: a posted runnable runs after the current frame's code.
        public void runOnUiThread(AndroidJavaRunnable runnable)
        {
            StandInRunner.After(0f, () => runnable());
        }
    }
}
