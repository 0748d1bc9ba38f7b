/*
 * Shows or hides a diamond-shop video button: UpdateBoard enables it only when the config flag
 * allows diamonds for video and a "MENU" video ad is available; the instance is found by scene
 * search.
 */
using UnityEngine;

public class DiamondShopController : MonoBehaviour
{

    #region SINGLETON PATTERN
    static DiamondShopController instance;

    public static DiamondShopController Instance
    {
        get
        {
            if (instance == null)
            {
                // Scene search runs only while no instance is cached, so repeated calls are cheap;
                // if none exists, null is returned and nothing is cached.
                instance = FindObjectOfType(typeof(DiamondShopController)) as DiamondShopController;

                if (instance == null)
                    return null;
            }

            return instance;
        }
    }

    #endregion

    public GameObject videoButton;

    public void UpdateBoard()
    {
        videoButton.SetActive(ParametersFromConfig.SHOW_ADD_DIAMONDS_BY_VIDEO && PluginsBinding.Instance.IsAnyVideoAdAvaileable("MENU"));
    }
}
