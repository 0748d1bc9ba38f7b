// Stand-in for Unity's UI Graphic and its kinds Text, Image and RawImage: they hold what they show; nothing is drawn.
using System.Collections;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;
        float alpha = 1f;
        Coroutine fade;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Fades the alpha the canvas multiplies this graphic's colour with, leaving color as it is; on an
        // inactive object it jumps to the end, as Unity's tween does.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (fade != null) StopCoroutine(fade);
            fade = null;
            if (duration <= 0f || !gameObject.activeInHierarchy) this.alpha = alpha;
            else fade = StartCoroutine(Fade(this.alpha, alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(float from, float to, float duration, bool ignoreTimeScale)
        {
            for (float time = 0f; time < duration; )
            {
                time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                alpha = Mathf.Lerp(from, to, Mathf.Clamp01(time / duration));
                yield return null;
            }
            fade = null;
        }
    }

    public class Text : Graphic
    {
        string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
