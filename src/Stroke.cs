using UnityEngine;

// The tap marker type of PlayerMovingTowards.stroke; the markers in play are PerfectTimeMarker2, so nothing uses it.
public class Stroke : MonoBehaviour {
}
