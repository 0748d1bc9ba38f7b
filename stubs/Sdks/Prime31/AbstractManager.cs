// Stand-in for Prime31's AbstractManager: the MonoBehaviour base of the Prime31 plugins' event managers
// (src/Prime31/AdMobManager.cs derives from it; the stand-in managers raise their static events themselves).
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
    }
}
