/*
 * Declares AdMobManager in Prime31, adding nothing to AbstractManager.
 */
using PM.Utils;
using UnityEngine;
using Prime31;

namespace Prime31 {
    public class AdMobManager : AbstractManager {
    }
}
