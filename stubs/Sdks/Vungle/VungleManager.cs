// Stand-in for the Vungle Unity SDK's VungleManager: the MonoBehaviour the SDK's native side talks to.
// (The Vungle class is not here: its finish event carries AdFinishedEventArgs, which src/AdSequenceReader.cs declares.)
using UnityEngine;

public class VungleManager : MonoBehaviour
{
}
