/*
 * Fades an Image between its colour at Awake and the same colour with zero alpha, and blocks an
 * attached Button while it is hidden or fading out. Show and Hide enable the component, and Update
 * eases the alpha towards the target until it is close, then disables itself. With
 * disableObjectOnHide, the whole object is deactivated after fading out and reactivated by Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuiImageAnim : MonoBehaviour {

	public float speed= 0.5f;
    public float zakladka = 0.01f;
    public bool hideImmediatelyAtAwake;
    public bool disableObjectOnHide;
	
    public bool show;

    float tmpTime;
    float deltaTime;

    Image image;
	Button button;
    Color showColor;
    Color hideColor;
    bool awaked;
    public bool debug;

    void Awake()
    {
        // Show, ShowWithoutAnim or Hide may call Awake before Unity does, so it initialises only
        // once.
        if (awaked) return;

        image = GetComponent<Image>();
		button = GetComponent<Button>();
		awaked = true;
        showColor = image.color;
        hideColor = showColor;
		hideColor.a=0;
		if ( hideImmediatelyAtAwake ) {
			image.color = hideColor;
			if ( button )
				button.interactable = false;
			enabled=false;
            if (disableObjectOnHide)
            {
                gameObject.SetActive(false);
            }
		}
        // The component stays off until Show or Hide starts a fade.
        enabled=false;
	}

	public void Show() {
        if (debug)
        {
            Debug.LogError("Show() > > > " + name + " ; awaked = " + awaked + ", show = " + show );
        }
		if ( !awaked ) Awake();

		if ( button )
			button.interactable = true;
		tmpTime=  Time.realtimeSinceStartup;
		show= true;
		enabled=true;

        if (disableObjectOnHide)
        {
            gameObject.SetActive(true);
        }
	}

    public void ShowWithoutAnim()
    {
        if (!awaked) Awake();
        if (button)
            button.interactable = true;

        show = true;
        image.color = showColor;

        if (disableObjectOnHide)
        {
            gameObject.SetActive(true);
        }
    }

	public void Hide(){
		if ( !awaked ) Awake();
		if ( button )
			button.interactable = false;
		tmpTime=  Time.realtimeSinceStartup;
		show= false;
		enabled=true;
	}

	void Update() {
		deltaTime=  Time.realtimeSinceStartup-tmpTime;

        if (debug)
        {
            Debug.LogError("show = " + show + ", image.color.a = " + image.color.a);
        }

		if ( show ) {
            // The blend factor grows with real time since Show or Hide, so the fade speeds up;
            // within 0.03 alpha the colour snaps to the target.
            if (Mathf.Abs(showColor.a - image.color.a) > 0.03f) {                   
				image.color = Color.Lerp(image.color, showColor, deltaTime * speed);
			} else {  
				image.color = showColor;
				if ( button )
					button.interactable = true;
				enabled = false;
			}
		}
		else {      
            if (Mathf.Abs(hideColor.a - image.color.a) > 0.03f) {                   
				image.color = Color.Lerp(image.color, hideColor, deltaTime * speed);
			} else {
				image.color = hideColor;
				if ( button )
					button.interactable = false;
				enabled = false;
                // Deactivating only after the fade finishes lets the fade-out be seen.
                if (disableObjectOnHide) {
                    gameObject.SetActive(false);
                } 
			}
		}
		
	}
}
