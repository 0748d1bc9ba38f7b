// Stand-in for Unity's Canvas: a root canvas is a screen-space overlay, so its RectTransform covers the screen in
// pixels (centred on it, sized screen / scaleFactor, scaled by scaleFactor); UI positions are screen pixels.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        float m_ScaleFactor = 1f;
        bool driving;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = Mathf.Max(0.0001f, value);
                RectTransform rt = transform as RectTransform;
                if (rt != null) DriveRoot(rt);
            }
        }

        public int targetDisplay { get; set; }

        internal override void ActivateComponent()
        {
            base.ActivateComponent();
            EngineFrame();
        }

        internal override void EngineFrame()
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null) DriveRoot(rt);
        }

        internal void DriveRoot(RectTransform rt)
        {
            if (driving || (rt.parent != null && rt.parent.GetComponentInParent<Canvas>() != null)) return;
            driving = true;
            try
            {
                float f = m_ScaleFactor;
                Vector2 size = new Vector2(Screen.width / f, Screen.height / f);
                Vector3 scale = new Vector3(f, f, f);
                Vector3 centre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                if (rt.sizeDelta != size) rt.sizeDelta = size;
                if (rt.localScale != scale) rt.localScale = scale;
                if (rt.position != centre) rt.position = centre;
            }
            finally
            {
                driving = false;
            }
        }
    }
}
