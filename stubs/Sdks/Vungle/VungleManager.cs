// Stand-in for the Vungle Unity SDK's VungleManager: the MonoBehaviour the SDK's native side talks to.
// (The Vungle class is Vungle.cs beside it; AdFinishedEventArgs was moved here out of src/AdSequenceReader.cs.)
using UnityEngine;

public class VungleManager : MonoBehaviour
{
}
