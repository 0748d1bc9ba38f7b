using UnityEngine;

// The extreme (dark) mode switch on a level button: hidden until the level is finished at 100%, then a tap
// turns the hard mode of the next level start on or off (GameManager.useHardMode, read as a level loads).
public class ExtremeModeSwitch : MonoBehaviour {

    // Shown while the hard mode is on.
    public GameObject onMarker;

    public void Unlock() {
        gameObject.SetActive(true);
        UpdateView();
    }

    public void SwitchButton() {
        GameManager.Instance.useHardMode = !GameManager.Instance.useHardMode;
        UpdateView();
    }

    void UpdateView() {
        if (onMarker != null) {
            onMarker.SetActive(GameManager.Instance.useHardMode);
        }
    }
}
