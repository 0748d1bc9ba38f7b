using UnityEngine;

// Named only in GameManager's [RequireComponent] list; no script uses it, so it holds nothing.
public class UnlockablesController : MonoBehaviour {
}
