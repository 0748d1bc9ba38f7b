/*
 * Inspector-assigned controls of one native ad layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class NativeAdVariant : MonoBehaviour
{
    public Image image;
    public Image icon;

    public Button button;
    
    public Text title;
    public Text socialContext;
    public Text callToAction;
}
