using UnityEngine;

// The gameplay board's controller: while a loaded level waits for its start, the tap hint (HandAnim, with
// its tips) shows; it hides when play starts or the board goes.
public class GameplayBoardController : MonoBehaviour {

    private static GameplayBoardController instance;

    public static GameplayBoardController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameplayBoardController)) as GameplayBoardController;
            }
            return instance;
        }
    }

    public HandAnim handAnim;

    void Start() {
        GameManager.Instance.OnGameStart += HideHint;
    }

    // The board also shows again when a pause ends; the hint is only for the wait before play.
    public void Show() {
        if (handAnim != null && !GameManager.Instance.IsPlaying) {
            handAnim.Show();
        }
    }

    public void Hide() {
        HideHint();
    }

    void HideHint() {
        if (handAnim != null && handAnim.gameObject.activeSelf) {
            handAnim.Hide();
        }
    }
}
