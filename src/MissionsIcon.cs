/*
 * Shows one mission status icon. Of several stacked images, the one matching the state fades in
 * and the rest fade out, plus an optional badge count, level label, level bar and countdown text.
 * MissionsBoardController drives it through UpdateView and UpdateTime. Update runs the fades and
 * disables the component when no image is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsIcon : MonoBehaviour
{
    public Image[] images;
    int currentState = 0;
    Color c0;
    Color c1;

    public GameObject notificationObject;
    public Text notificationText;

    public Text levelTxt;

    public Text missionsTime;

    public Image levelProgressBar;

    /// <summary>
    /// Lets the public methods run Awake first when they are called before Unity has awakened the
    /// object.
    /// </summary>
    bool awaked = false;


    public float speed = 4f;

    int currentLevel = -1;

    bool firstHardSet = true;

    /// <summary>
    /// Starts every image fully transparent and disabled, so nothing shows until SetState picks
    /// one.
    /// </summary>
    void Awake()
    {
        if (awaked)
        {
            return;
        }

        awaked = true;

        c1 = Color.white;
        c0 = c1;
        c0.a = 0f;

        for (int i = 0; i < images.Length; i++)
        {
            if (images[i] != null)
            {
                images[i].color = c0;
                images[i].enabled = false;
            }
        }

        if (levelProgressBar != null)
        {
            levelProgressBar.fillAmount = 0f;
        }

        
    }

    /// <summary>
    /// Clamps the state into the image range, e.g. 7 with four images picks index 3. Re-enabling
    /// the component lets Update fade toward it.
    /// </summary>
    void SetState(int state)
    {
        if (!awaked)
        {
            Awake();
        }

        currentState = Mathf.Clamp(state, 0, images.Length - 1);
        images[currentState].enabled = true;

        // The very first state appears at full opacity at once. Later changes fade in.
        if (firstHardSet)
        {
            firstHardSet = false;
            images[currentState].color = c1;
        }

        enabled = true;
    }



    /// <summary>
    /// The badge is visible only for a positive count, but its text is set in every case.
    /// </summary>
    void SetNotification(int count)
    {
        if (notificationObject != null)
        {
            notificationObject.SetActive(count > 0);
            notificationText.text = count + string.Empty;
        }
    }

    public void UpdateView(int state, int notificationCount, int levelNo)
    {
        if (!awaked)
        {
            Awake();
        }

        // Particles play only on a change after the first call, because currentLevel starts at -1.
        if (currentLevel != -1)
        {
            if (currentLevel != levelNo)
            {
                if (levelTxt != null)
                {
                    // Tests the label's world position against the screen rectangle to skip
                    // particles for off-screen icons.
                    Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
                    
                    if (screenRect.Contains(levelTxt.rectTransform.position))
                    {
                        ParticlesManager.Instance.ShowParticles(Color.yellow, levelTxt.transform.position, 50);
                    }
                }

            }
        }


        currentLevel = levelNo;

        if (levelTxt != null)
        {
            levelTxt.text = "LVL <color=#ffff00ff>" + levelNo + "</color>";
        }

        SetNotification(notificationCount);
        SetState(state);

        


        if (levelProgressBar != null)
        {
            levelProgressBar.fillAmount = MissionsManager.Instance.PlayerLevelUpProgres;
        }
    }

    public void UpdateTime(string timeString)
    {
        if (!awaked)
        {
            Awake();
        }

        if (missionsTime != null)
        {
            missionsTime.text = timeString;
        }
    }

    /// <summary>
    /// Uses scaled deltaTime, so these fades stop while timeScale is zero.
    /// </summary>
    void Update()
    {
        bool colorIsDefault = true;

        for (int i = 0; i < images.Length; i++)
        {
            if (images[i] != null)
            {
                if (images[i].enabled)
                {
                    if (i == currentState)
                    {
                        images[i].color = Color.Lerp(images[i].color, c1, Time.deltaTime * speed);
                    }
                    else
                    {
                        images[i].color = Color.Lerp(images[i].color, c0, Time.deltaTime * speed);

                        // A fading image is disabled once its alpha drops below 0.05.
                        if (images[i].color.a < 0.05f)
                        {
                            images[i].enabled = false;
                        }
                    }

                    colorIsDefault = false;
                }
            }
        }

        // Turns Update off only when no image is enabled.
        if (colorIsDefault)
        {
            enabled = false;
        }
    }
}
