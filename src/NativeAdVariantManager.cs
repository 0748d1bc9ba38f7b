/*
 * Chooses one of six prefab layouts from the screen's aspect ratio and copies its controls into
 * public fields, which NativeAdProvider fills and shows. Initialize must run before Show, Hide or
 * those fields are used, since it sets activeVariant. Show and Hide toggle the background and the
 * chosen layout, and the close button or Escape raises closeButtonPressedEvent while the ad is
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NativeAdVariantManager : MonoBehaviour
{
    /// <summary>
    /// These fields are copied from the chosen variant in Initialize; the provider writes ad
    /// content into them and nulls image and icon on close.
    /// </summary>
    [HideInInspector]
    public Image image;
    [HideInInspector]
    public Image icon;

    [HideInInspector]
    public Button button;

    [HideInInspector]
    public Text title;
    [HideInInspector]
    public Text socialContext;
    [HideInInspector]
    public Text callToAction;

    /// <summary>
    /// Six inspector-assigned layouts, of which Initialize picks one each call.
    /// </summary>
    public NativeAdVariant iPhone5Tall;
    public NativeAdVariant iPhone5Wide;

    public NativeAdVariant iPadTall;
    public NativeAdVariant iPadWide;

    public NativeAdVariant iPhoneTall;
    public NativeAdVariant iPhoneWide;

    public GameObject background;

    /// <summary>
    /// Gates Escape handling; set by Show, cleared by Hide and on close.
    /// </summary>
    private bool isVisible;

    /// <summary>
    /// Root object of the chosen layout, activated by Show and deactivated by Hide.
    /// </summary>
    private GameObject activeVariant;

    public event System.Action closeButtonPressedEvent;

    public void Initialize()
    {
        isVisible = false;
        Debug.Log((float)Screen.width / Screen.height);
        // Exact float match; for example, 768x1024 gives exactly 0.75 and selects iPadTall.
        if ((float)Screen.width / Screen.height == 0.75f)
        {
            Debug.Log("3:4");
            activeVariant = iPadTall.gameObject;
            image = iPadTall.image;
            icon = iPadTall.icon;
            button = iPadTall.button;
            title = iPadTall.title;
            socialContext = iPadTall.socialContext;
            callToAction = iPadTall.callToAction;
        }
        else if ((float)Screen.width / Screen.height < 1.4f && (float)Screen.width / Screen.height > 1.2f)
        {
            Debug.Log("4:3");
            activeVariant = iPadWide.gameObject;
            image = iPadWide.image;
            icon = iPadWide.icon;
            button = iPadWide.button;
            title = iPadWide.title;
            socialContext = iPadWide.socialContext;
            callToAction = iPadWide.callToAction;
        }
        else if ((float)Screen.width / Screen.height < 1.8f && (float)Screen.width / Screen.height > 1.7f)
        {
            Debug.Log("16:9");
            activeVariant = iPhone5Wide.gameObject;
            image = iPhone5Wide.image;
            icon = iPhone5Wide.icon;
            button = iPhone5Wide.button;
            title = iPhone5Wide.title;
            socialContext = iPhone5Wide.socialContext;
            callToAction = iPhone5Wide.callToAction;
        }
        else if ((float)Screen.width / Screen.height < 0.6f && (float)Screen.width / Screen.height > 0.5f)
        {
            Debug.Log("9:16");
            activeVariant = iPhone5Tall.gameObject;
            image = iPhone5Tall.image;
            icon = iPhone5Tall.icon;
            button = iPhone5Tall.button;
            title = iPhone5Tall.title;
            socialContext = iPhone5Tall.socialContext;
            callToAction = iPhone5Tall.callToAction;
        }
        else if ((float)Screen.width / Screen.height < 0.7f && (float)Screen.width / Screen.height > 0.6f)
        {
            Debug.Log("2:3");
            activeVariant = iPhoneTall.gameObject;
            image = iPhoneTall.image;
            icon = iPhoneTall.icon;
            button = iPhoneTall.button;
            title = iPhoneTall.title;
            socialContext = iPhoneTall.socialContext;
            callToAction = iPhoneTall.callToAction;
        }
        else if ((float)Screen.width / Screen.height < 1.51f && (float)Screen.width / Screen.height > 1.49f)
        {
            Debug.Log("3:2");
            activeVariant = iPhoneWide.gameObject;
            image = iPhoneWide.image;
            icon = iPhoneWide.icon;
            button = iPhoneWide.button;
            title = iPhoneWide.title;
            socialContext = iPhoneWide.socialContext;
            callToAction = iPhoneWide.callToAction;
        }
        else if (Screen.width >= Screen.height)
        {
            activeVariant = iPhoneWide.gameObject;
            image = iPhoneWide.image;
            icon = iPhoneWide.icon;
            button = iPhoneWide.button;
            title = iPhoneWide.title;
            socialContext = iPhoneWide.socialContext;
            callToAction = iPhoneWide.callToAction;
        }
        else
        {
            activeVariant = iPhoneTall.gameObject;
            image = iPhoneTall.image;
            icon = iPhoneTall.icon;
            button = iPhoneTall.button;
            title = iPhoneTall.title;
            socialContext = iPhoneTall.socialContext;
            callToAction = iPhoneTall.callToAction;
        }
    }

    private void Update()
    {
        // GetKey is true every frame the key is held; VariantCloseButtonPressed clears isVisible
        // when it has a subscriber, which stops repeated closes.
        if (Input.GetKey(KeyCode.Escape) && isVisible == true)
            VariantCloseButtonPressed();
    }

    public void Show()
    {
        isVisible = true;

        background.SetActive(true);
        // The background is resized on every show, so a changed screen size takes effect.
        background.GetComponent<NativeAdBackgroundSetter>().Initialize();

        activeVariant.SetActive(true);
    }

    public void Hide()
    {
        isVisible = false;

        background.SetActive(false);
        activeVariant.SetActive(false);
    }

    public void VariantCloseButtonPressed()
    {
        // With no subscriber, isVisible stays true and nothing closes.
        if (closeButtonPressedEvent != null)
        {
            isVisible = false;
            closeButtonPressedEvent();
        }
    }
}
