/*
 * Stretches the attached RectTransform to twice the screen size in both dimensions.
 */
using UnityEngine;

public class NativeAdBackgroundSetter : MonoBehaviour
{
    private RectTransform bgRect;

    public void Initialize()
    {
        bgRect = GetComponent<RectTransform>();
        bgRect.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
    }
}
