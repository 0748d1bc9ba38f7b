// Stand-in for Unity's RectTransform: a Transform whose rect follows its anchors, size and pivot inside the parent's
// rect. Its anchoredPosition is its local position measured from its anchors; when a rect changes size, the
// children keep their anchoredPosition, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { if (value != m_AnchorMin) Change(() => m_AnchorMin = value, true); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { if (value != m_AnchorMax) Change(() => m_AnchorMax = value, true); } }
        public Vector2 pivot { get { return m_Pivot; } set { if (value != m_Pivot) Change(() => m_Pivot = value, true); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (value != m_SizeDelta) Change(() => m_SizeDelta = value, false); } }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); Vector3 p = localPosition; return new Vector2(p.x - r.x, p.y - r.y); }
            set { Vector2 r = AnchorReference(); localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect();
                float w = p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // Outside a parent RectTransform the parent's rect is empty; a root canvas is first sized to the screen.
        Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            if (p != null) return p.rect;
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null) canvas.DriveRoot(this);
            return Rect.zero;
        }

        // The point of the parent's rect that the anchors name, taken at the pivot between them.
        Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
        }

        // Changing anchors or pivot keeps this anchoredPosition; any change of the rect keeps the descendants' ones.
        void Change(Action change, bool keepSelf)
        {
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            if (keepSelf) kept.Add(new KeyValuePair<RectTransform, Vector2>(this, anchoredPosition));
            Collect(this, kept);
            change();
            foreach (var k in kept) k.Key.anchoredPosition = k.Value;
        }

        static void Collect(RectTransform t, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            foreach (Transform c in t.children)
            {
                RectTransform r = c as RectTransform;
                if (r == null) continue;
                kept.Add(new KeyValuePair<RectTransform, Vector2>(r, r.anchoredPosition));
                Collect(r, kept);
            }
        }
    }
}
