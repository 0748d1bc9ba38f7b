using System.Collections;
using UnityEngine;

// The wall on a barrier brick: it stands at the brick's exit across the ball's way, and a tap in time sinks it
// into the brick (Brick.InputDown) so the ball passes.
public class BrickBarrier : MonoBehaviour {

    public bool isActive;
    public float hideTime = 0.2f;

    public void SetInactive() {
        isActive = false;
        gameObject.SetActive(false);
    }

    // pos1 is where the ball leaves the brick; the wall faces along the brick from its centre to that point.
    public void SetActive(Vector3 pos1, Vector3 brickPos) {
        gameObject.SetActive(true);
        transform.position = pos1;
        Vector3 forward = Vector3.ProjectOnPlane(pos1 - brickPos, transform.up);
        if (forward != Vector3.zero) {
            transform.rotation = Quaternion.LookRotation(forward, transform.up);
        }
    }

    public void Init() {
        isActive = true;
        gameObject.SetActive(true);
    }

    public void HideBarrierAnim() {
        isActive = false;
        if (gameObject.activeInHierarchy) {
            StartCoroutine(HideBarrierAnimCor());
        }
    }

    IEnumerator HideBarrierAnimCor() {
        Vector3 startPos = transform.localPosition;
        Vector3 startScale = transform.localScale;
        Vector3 down = transform.parent != null ? transform.parent.InverseTransformDirection(-transform.up) : -transform.up;
        float factor = 0f;
        while (factor < 1f) {
            factor = Mathf.Min(1f, factor + Time.deltaTime / hideTime);
            transform.localPosition = startPos + down * (startScale.y * 0.5f * factor);
            transform.localScale = new Vector3(startScale.x, startScale.y * (1f - factor), startScale.z);
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
