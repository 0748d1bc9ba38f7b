using System;
using UnityEngine;

/// <summary>
/// The beat clock of a level: one step per brick depth, timed by the level's music on its AudioSource.
/// A step is one beat; a stop-and-wait brick adds steps during which the depth stays where it is.
/// </summary>
public class GameTimer : MonoBehaviour {

    private static GameTimer instance;

    public static GameTimer Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameTimer)) as GameTimer;
            }
            return instance;
        }
    }

    public float beatsPerMinute = 120f;
    public AudioSource music;
    public string musicPath = "Audio/Music/";
    public TextMesh debTextMesh;

    public int startStep;
    public int currentStepsCounter;
    public float currentStepInterval = 0.5f;
    // Units per second, so the ball crosses one brick in one step.
    public float playerSpeed;
    public int expectedInputTapCount;
    // Indexed by step (brick depth): true where that brick waits for a tap.
    public bool[] currentInputTab = new bool[0];
    // Spectrum bands of the music, read every frame of play.
    public float[] Samples = new float[64];

    // Fields, not events: other scripts combine them with Delegate.Combine.
    public Action<int> OnStep;
    public Action OnFirstBeat;
    public event Action OnExpectInput;

    float startTime;
    int beatsDone;
    int stepsToWait;
    int addedSteps;

    void Awake() {
        LevelManager.Instance.OnLevelUnload += Stop;
    }

    // Subscribed after every Awake, so SceneLookManager has laid out the level's bricks first. Disabled
    // here, not in Awake: a behaviour disabled before its first frame never gets Start.
    void Start() {
        LevelManager.Instance.OnLevelLoadIsDone += HandleLevelLoadIsDone;
        GameManager.Instance.OnGameStart += HandleGameStart;
        GameManager.Instance.OnGameOver += Stop;
        enabled = false;
    }

    void HandleLevelLoadIsDone(int levelID) {
        currentStepInterval = 60f / beatsPerMinute;
        Brick first = SceneLookManager.Instance.GetBrickWithDepth(0);
        Brick second = SceneLookManager.Instance.GetBrickWithDepth(1);
        playerSpeed = Vector3.Distance(first.posCenter, second.posCenter) / currentStepInterval;

        currentInputTab = new bool[SceneLookManager.Instance.levelBricksCount + 1];
        expectedInputTapCount = 0;
        for (int depth = 0; depth < currentInputTab.Length; depth++) {
            Brick brick = SceneLookManager.Instance.GetBrickWithDepth(depth);
            currentInputTab[depth] = brick != null && brick.BrickWithInputNeeded;
            if (currentInputTab[depth]) {
                expectedInputTapCount++;
            }
        }
        music.clip = Resources.Load<AudioClip>(musicPath + LevelManager.Instance.currentLevelInfo.levelName);
    }

    void HandleGameStart() {
        currentStepsCounter = startStep;
        beatsDone = 0;
        stepsToWait = 0;
        addedSteps = 0;
        music.volume = SoundManager.Instance.music_on ? 1f : 0f;
        music.time = startStep * currentStepInterval;
        music.Play();
        startTime = music.time;
        enabled = true;
        if (OnFirstBeat != null) {
            OnFirstBeat();
        }
        Beat();
    }

    void Stop() {
        enabled = false;
        music.Stop();
    }

    void Update() {
        music.GetSpectrumData(Samples, 0, FFTWindow.Blackman);
        while (music.time >= startTime + (beatsDone + 1) * currentStepInterval) {
            beatsDone++;
            if (stepsToWait > 0) {
                stepsToWait--;
            } else {
                currentStepsCounter++;
                Beat();
            }
        }
        if (debTextMesh != null) {
            debTextMesh.text = currentStepsCounter.ToString();
        }
    }

    void Beat() {
        if (OnStep != null) {
            OnStep(currentStepsCounter);
        }
        if (currentStepsCounter < currentInputTab.Length && currentInputTab[currentStepsCounter] && OnExpectInput != null) {
            OnExpectInput();
        }
    }

    public void SetPause(bool pause) {
        if (pause) {
            music.Pause();
        } else {
            music.UnPause();
        }
    }

    // A stop-and-wait brick holds the ball for these steps; later bricks keep their beat behind it.
    public void AddSteps(int steps) {
        stepsToWait += steps;
        addedSteps += steps;
    }

    /// <summary>
    /// Judges a tap against the beat of the tapped brick: the factor is the distance from that beat as a
    /// share of one step (0 is exactly on the beat), and PerfectTimeManager rates it.
    /// </summary>
    public void CorrectTime(Brick brick, bool afterInput) {
        if (!afterInput || !enabled) {
            return;
        }
        float beatTime = startTime + (brick.arrayDepth - startStep + addedSteps) * currentStepInterval;
        float perfectFactor = Mathf.Abs(music.time - beatTime) / currentStepInterval;
        PerfectTimeManager.Instance.ShowStroke(brick, perfectFactor);
    }
}
