// Stand-in for Unity's UI ScrollRect and LayoutElement: the scroll view component and the layout sizes an element asks for.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
    }

    public class LayoutElement : MonoBehaviour
    {
        public virtual float preferredHeight { get; set; } = -1f;
    }
}
