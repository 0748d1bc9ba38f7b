using UnityEngine;

// The game camera rig: trans follows the ball and turns to the target rotation; cameraTrans is the camera,
// a child of trans that looks back at it from the camera distance. A brick may change the mode, speeds,
// offset and rotation when the ball reaches its centre.
public class CameraMove : MonoBehaviour {

    // disabled: the rig stays where it is; followPlayer: the rig eases to the ball plus targetPos;
    // moveToPosition: the rig eases to targetPos, a world position.
    public enum CameraMoveMode {
        disabled, followPlayer, moveToPosition,
    }

    private static CameraMove instance;

    public static CameraMove Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(CameraMove)) as CameraMove;
            }
            return instance;
        }
    }

    public Transform trans;
    public Transform cameraTrans;
    public Camera gameCamera;

    public CameraMoveMode moveMode = CameraMoveMode.followPlayer;
    public float moveSpeed = 8f;
    public float rotationSpeed = 1f;
    public Vector3 targetPos = Vector3.zero;
    public Vector3 targetRotEuler = new Vector3(45f, 45f, 0f);

    public float endLevelMoveSpeed = 2f;
    public float endLevelZoomOut = 1.5f;
    public float zoomSpeed = 1f;

    CameraMoveMode defaultMode;
    float defaultMoveSpeed;
    float defaultRotationSpeed;
    Vector3 defaultTargetPos;
    Vector3 defaultTargetRotEuler;
    float defaultDistance;
    float targetDistance;
    Vector3 cameraDirection;
    bool snap;

    void Awake() {
        if (trans == null) {
            trans = transform;
        }
        if (gameCamera == null) {
            gameCamera = cameraTrans.GetComponent<Camera>();
        }
        cameraDirection = cameraTrans.localPosition.normalized;
        if (cameraDirection == Vector3.zero) {
            cameraDirection = Vector3.back;
        }
        cameraTrans.localRotation = Quaternion.LookRotation(-cameraDirection);
        defaultDistance = cameraTrans.localPosition.magnitude;
        targetDistance = defaultDistance;

        defaultMode = moveMode;
        defaultMoveSpeed = moveSpeed;
        defaultRotationSpeed = rotationSpeed;
        defaultTargetPos = targetPos;
        defaultTargetRotEuler = targetRotEuler;
        snap = true;
    }

    void Start() {
        LevelManager.Instance.OnLevelLoadIsDone += HandleLevelLoadIsDone;
        LevelManager.Instance.OnLevelUnload += ResetSettings;
        GameManager.Instance.OnGameStart += HandleGameStart;
        GameManager.Instance.OnGameOver += HandleGameOver;
    }

    void ResetSettings() {
        moveMode = defaultMode;
        moveSpeed = defaultMoveSpeed;
        rotationSpeed = defaultRotationSpeed;
        targetPos = defaultTargetPos;
        targetRotEuler = defaultTargetRotEuler;
        SetCameraDistance(defaultDistance);
        snap = true;
    }

    void HandleLevelLoadIsDone(int levelID) {
        ResetSettings();
    }

    // A continued run starts past bricks whose camera settings would have applied: take them over.
    void HandleGameStart() {
        ResetSettings();
        for (int depth = 0; depth <= GameTimer.Instance.startStep; depth++) {
            Brick brick = SceneLookManager.Instance.GetBrickWithDepth(depth);
            if (brick != null) {
                SetCameraTargetRotation(brick);
            }
        }
    }

    // The ball falls away; the camera stays where the run ended.
    void HandleGameOver() {
        moveMode = CameraMoveMode.disabled;
    }

    public void SetCameraTargetRotation(Brick brick) {
        if (!brick.changeCameraMoveSettingsOnThisBrick) {
            return;
        }
        moveMode = brick.newCameraMoveMode;
        moveSpeed = brick.newCameraMoveSpeed;
        rotationSpeed = brick.newCameraRotationSpeed;
        targetPos = brick.newCameraTargetPos;
        targetRotEuler = brick.newCameraTargetRotEuler;
    }

    // The ball reached a stop-camera brick: the rig stops following and settles over the end of the level,
    // moving back by endLevelZoomOut when zoomOut is set.
    public void ShowEndLevelAnimation(Vector3 position, bool zoomOut) {
        moveMode = CameraMoveMode.moveToPosition;
        targetPos = position;
        moveSpeed = endLevelMoveSpeed;
        if (zoomOut) {
            targetDistance = defaultDistance * endLevelZoomOut;
        }
    }

    public float GetCameraDistance() {
        return cameraTrans.localPosition.magnitude;
    }

    public void SetCameraDistance(float distance) {
        targetDistance = distance;
        cameraTrans.localPosition = cameraDirection * distance;
    }

    void LateUpdate() {
        float distance = snap ? targetDistance : Mathf.Lerp(GetCameraDistance(), targetDistance, zoomSpeed * Time.deltaTime);
        cameraTrans.localPosition = cameraDirection * distance;

        if (moveMode == CameraMoveMode.disabled) {
            return;
        }
        Vector3 position = targetPos;
        if (moveMode == CameraMoveMode.followPlayer) {
            position += PlayerMovingTowards.Instance.transform.position;
        }
        Quaternion rotation = Quaternion.Euler(targetRotEuler);
        if (snap) {
            snap = false;
            trans.position = position;
            trans.rotation = rotation;
            return;
        }
        trans.position = Vector3.Lerp(trans.position, position, moveSpeed * Time.deltaTime);
        trans.rotation = Quaternion.Lerp(trans.rotation, rotation, rotationSpeed * Time.deltaTime);
    }
}
