using UnityEngine;

// What a jump brick shows in place of its tile (the gap the ball must jump); it goes once the player taps for
// the jump (Brick.InputDown).
public class BrickToJumpOver : MonoBehaviour {

    public bool isActive;

    public void SetInactive() {
        isActive = false;
        gameObject.SetActive(false);
    }

    public void Init() {
        isActive = true;
        gameObject.SetActive(true);
    }

    public void Hide() {
        isActive = false;
        gameObject.SetActive(false);
    }
}
