/*
 * Drives a blinking hand hint in the UI together with rotating tip messages. Init runs once, from
 * Start or the first Show, and looks up the slide animation on the same object and the child
 * images. It hides the extra animations and tips and recolours the images whenever the game colour
 * changes. Show starts the blink coroutine. It then either switches to the tutorial board once or
 * shows the extra animations and, on a persisted schedule, the next tip. Hide reverses the show
 * animations and the tip.
 */
using UnityEngine;

public class HandAnim : MonoBehaviour
{
    public bool hideFilling;
    private UnityEngine.UI.Image[] myImages;
    private GuiRectAnim myAnim;
    public GuiRectAnim[] otherAnimsToShow;
    public UnityEngine.UI.Image[] otherImagesToColorChangeToGUIColor;

    string[] tipTxtsKeys = new string[]
{
    "UseHeadphonesForTheBestExperience", //use headphones to get the best experience
    "PayAttentionToTheMusic", //Pay attention to the music!
    "PlayWithTheMusicOn", //Play with the music on!
    "ThisGameIsMadeToBePlayedWithTheMusicOn", //this game is made to be played with the music on!
    "ForBetterExperienceSetUpTheRightvolume", //for better experience set up the right volume!
};
    /// <summary>
    /// Parallel to tipTxtsKeys: entry n picks the tipsParticleImage index shown with tip n, so both
    /// arrays need the same length.
    /// </summary>
    int[] tipIconID = new int[]
    {
            0, //icon 0, 1, 2
            1, //pay attention
            2, //play with music
            1, //mistery icon - pay attention
            2, //set the right volume
    };
    public GuiImageAnim tipsBgAnim;
    public GuiRectAnim tipsTxtAnim;
    public GuiAnim[] tipsParticleImage;
    public UnityEngine.UI.Text tipsTxt;
    /// <summary>
    /// Next tip to show; it wraps to 0 after the last key.
    /// </summary>
    int tipID;

    void Start()
    {
        if (!initialized)
            Init();
    }

    void ShowTip()
    {
        tipsBgAnim.Show();
        tipsTxtAnim.Show();
        tipsParticleImage[tipIconID[tipID]].Show();
        tipsTxt.text = Translator.GetValidatedString(tipTxtsKeys[tipID]);

        tipID++;
        if (tipID >= tipTxtsKeys.Length)
            tipID = 0;
    }

    void HideTip()
    {
        tipsBgAnim.Hide();
        tipsTxtAnim.Hide();
        foreach (var item in tipsParticleImage)
        {
            item.Hide();
        }
        tipsTxt.text = string.Empty;
    }
    bool initialized;
    private void Init()
    {
        initialized = true;
        myAnim = GetComponent<GuiRectAnim>();
        myImages = transform.GetComponentsInChildren<UnityEngine.UI.Image>();
        GameColorManager.Instance.OnColorChanged += HandleColorChange;

        foreach (var item in otherAnimsToShow)
        {
            item.Hide();
        }
        HideTip();
    }
    private void HandleColorChange()
    {
        for (int i = 0; i < myImages.Length; i++)
        {
            // The image order comes from GetComponentsInChildren; images 0 and 2 are the filling
            // and take the second background colour, or turn clear when hideFilling is set. The
            // rest take the GUI colour.
            if (i == 0 || i == 2)
            {
                if (hideFilling)
                {
                    myImages[i].color = Color.clear;
                }
                else
                {
                    myImages[i].color = GameColorManager.Instance.GetBgColor()[1];
                }
            }
            else
            {
                myImages[i].color = GameColorManager.Instance.GetGUIColor();
            }
        }

        for (int i = 0; i < otherImagesToColorChangeToGUIColor.Length; i++)
        {
            otherImagesToColorChangeToGUIColor[i].color = GameColorManager.Instance.GetGUIColor();
        }
    }

    public void Show()
    {
        if (!initialized)
            Init();
        gameObject.SetActive(true);
        myAnim.Show();
        // Stopping by name first keeps a single blink loop running when Show is called again.
        StopCoroutine("Animatuj");
        StartCoroutine("Animatuj");

        // Tutorial
        if (LevelManager.Instance.currentLevelInfo.indexOnList != 0 && GameDataManager.Instance.GetCompletedLevelsCount() > 0 && GameDataManager.GetInt(GameDataManager.PrefsType.tutorialWasShown, 0) == 0)
        {
            GameDataManager.SetInt(GameDataManager.PrefsType.tutorialWasShown, 1);
            GameplayProgressController.Instance.HidePathMarkersRenderers();
            BoardManager.Instance.SwitchBoard(BoardManager.Board.tutorial);
        }
        else
        {
            foreach (var item in otherAnimsToShow)
            {
                item.Show();
            }

            if (CanShowTip())
                ShowTip();
        }
    }

    public void Hide()
    {
        myAnim.Hide();
        StopCoroutine("Animatuj");
        foreach (var item in otherAnimsToShow)
        {
            item.Hide();
        }

        HideTip();
    }

    /// <summary>
    /// Alternates every 0.66 s between images 0 and 1 and images 2 onward, giving a two-frame hand
    /// animation.
    /// </summary>
    System.Collections.IEnumerator Animatuj()
    {
        while (true)
        {
            for (int i = 0; i < myImages.Length; i++)
            {
                myImages[i].enabled = (i < 2);
            }
            yield return new WaitForSeconds(0.66f);
            for (int i = 0; i < myImages.Length; i++)
            {
                myImages[i].enabled = (i >= 2);
            }
            yield return new WaitForSeconds(0.66f);

        }
    }

    /// <summary>
    /// The stored counter is read, then incremented, so it counts calls. It returns true when the
    /// old value is 0, 1 or 2, and then for 7, 12, 17 and so on, so every fifth call after the
    /// first three.
    /// </summary>
    bool CanShowTip()
    {
        var counter = GameDataManager.PlayerPrefsGetInt("tipsCounter", 0);
        GameDataManager.PlayerPrefsSetInt("tipsCounter", counter + 1);
        return counter < 3 || (counter - 2) % 5 == 0;
    }
}
