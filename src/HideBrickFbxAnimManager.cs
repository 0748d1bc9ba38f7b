using UnityEngine;

// Plays the break-up model of a brick that hides with BrickAnimType.disableAndFbxAnim: the brick switches
// itself off, and one of a pool of animated models takes its place and plays its "Anim" clip.
public class HideBrickFbxAnimManager : MonoBehaviour {

    private static HideBrickFbxAnimManager instance;

    public static HideBrickFbxAnimManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(HideBrickFbxAnimManager)) as HideBrickFbxAnimManager;
            }
            return instance;
        }
    }

    // Used in turn, so several bricks can break up at once.
    public Animation[] fbxAnims;
    public string animName = "Anim";

    int nextAnim;

    public void ShowFbxAnim(Brick brick) {
        if (brick.objToDisableIf_disableAndFbxAnim != null) {
            brick.objToDisableIf_disableAndFbxAnim.SetActive(false);
        }
        if (fbxAnims.Length == 0) {
            return;
        }
        Animation anim = fbxAnims[nextAnim];
        nextAnim = (nextAnim + 1) % fbxAnims.Length;
        anim.transform.position = brick.trans.position;
        anim.transform.rotation = brick.trans.rotation * Quaternion.Euler(brick.animRotationIf_disableAndFbxAnim);
        anim.gameObject.SetActive(true);
        anim.Stop();
        anim.Play(animName);
    }
}
