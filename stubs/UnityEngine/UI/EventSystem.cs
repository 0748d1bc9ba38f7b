// Stand-in for Unity's EventSystem: the scene object that routes UI input; the player presses UI buttons directly.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
