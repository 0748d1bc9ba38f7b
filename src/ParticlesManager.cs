using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// GUI effects: bursts of particles, and diamonds that fly between a point and the diamonds counter
// (diamondsAnimTarget), taken from a pool of copies of diamondAnimTemplate made under this object.
public class ParticlesManager : MonoBehaviour {

    private static ParticlesManager instance;

    public static ParticlesManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(ParticlesManager)) as ParticlesManager;
            }
            return instance;
        }
    }

    public ParticleSystem particles;
    public Transform diamondsAnimTarget;
    public DiamondAnim diamondAnimTemplate;
    // One flying diamond per diamond, up to this many.
    public int maxAnimatedDiamonds = 20;
    // Seconds until the first diamonds reach the counter.
    public float diamondsArriveTime = 1f;
    public Camera mainCamera;
    public Camera guiCamera;

    List<DiamondAnim> diamondsPool = new List<DiamondAnim>();

    // The template itself never flies.
    void Awake() {
        diamondAnimTemplate.Init();
        diamondAnimTemplate.Hide();
    }

    public void ShowParticles(Color color, Vector3 position, int count) {
        ParticleSystem.MainModule main = particles.main;
        main.startColor = color;
        particles.transform.position = position;
        particles.Emit(count);
    }

    // Diamonds earned fly to the counter.
    public void ShowDiamondsAnim(Vector3 from, int count, bool playCounterSound) {
        ShowDiamondsAnim(from, diamondsAnimTarget.position, count, playCounterSound);
    }

    public void ShowDiamondsAnim(Vector3 from, Vector3 to, int count, bool playCounterSound) {
        int shown = Mathf.Min(count, maxAnimatedDiamonds);
        for (int i = 0; i < shown; i++) {
            GetFreeDiamond().StartAnim(from, to);
        }
        if (playCounterSound && shown > 0) {
            StartCoroutine(PlayCounterSound());
        }
    }

    IEnumerator PlayCounterSound() {
        yield return new WaitForSecondsRealtime(diamondsArriveTime);
        SoundManager.Instance.Play(SoundManager.Sound.diamondCounter);
    }

    DiamondAnim GetFreeDiamond() {
        for (int i = 0; i < diamondsPool.Count; i++) {
            if (!diamondsPool[i].gameObject.activeSelf) {
                return diamondsPool[i];
            }
        }
        DiamondAnim diamond = Instantiate(diamondAnimTemplate, transform);
        diamond.Init();
        diamond.Hide();
        diamondsPool.Add(diamond);
        return diamond;
    }

    // From a point seen by the game camera to the point of the GUI, in the plane of the diamonds counter.
    public Vector3 MainWorldToCameraWorldPosition(Vector3 position) {
        Camera fromCamera = mainCamera != null ? mainCamera : CameraMove.Instance.gameCamera;
        Vector3 screenPoint = fromCamera.WorldToScreenPoint(position);
        if (guiCamera == null) {
            screenPoint.z = 0f;
            return screenPoint;
        }
        screenPoint.z = guiCamera.WorldToScreenPoint(diamondsAnimTarget.position).z;
        return guiCamera.ScreenToWorldPoint(screenPoint);
    }
}
