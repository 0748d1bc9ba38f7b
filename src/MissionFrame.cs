using UnityEngine;
using UnityEngine.UI;

// One frame of the missions board (and of its copy on the game-over board, and the in-game mission alert):
// the mission's text and progress, coloured by its state, with a collect button once it is done and a
// skip-by-video button while it is not.
public class MissionFrame : MonoBehaviour {

    public Text descriptionTxt;
    public Text progressTxt;
    public Image progressBar;
    // Coloured with the board's buttonStateColors / buttonStateSecondColors: 0 in progress, 1 done, 2 collected or skipped.
    public Image frameBg;
    public Image frameSecondBg;
    public GameObject collectButton;
    public GameObject skipButton;

    // The mission's place in MissionsManager.currentActiveMissions; -1 for the in-game alert, which has no buttons.
    int index = -1;
    MissionsManager.ActiveMission mission;

    void Awake() {
        Translator.LanguageChanged += HandleLanguageChanged;
    }

    void OnDestroy() {
        Translator.LanguageChanged -= HandleLanguageChanged;
    }

    void HandleLanguageChanged(string language) {
        if (mission != null) {
            UpdateView(mission);
        }
    }

    public void SetIndex(int missionIndex) {
        index = missionIndex;
    }

    public void UpdateView(MissionsManager.ActiveMission activeMission) {
        mission = activeMission;
        MissionsBoardController board = MissionsManager.Instance.missionBoardController;
        int state = mission.isCollected || mission.isSkipped ? 2 : mission.isDone ? 1 : 0;

        descriptionTxt.text = mission.GetTranslatedDescription();
        if (progressTxt != null) {
            progressTxt.text = mission.isSkipped ? Translator.GetValidatedString("Skipped")
                : mission.isDone ? Translator.GetValidatedString("Done") : mission.GetMissionProgressString();
        }
        if (progressBar != null) {
            progressBar.fillAmount = mission.isDone ? 1f : Mathf.Clamp01(mission.GetMissionProgress() * 0.01f);
        }
        if (frameBg != null && state < board.buttonStateColors.Length) {
            frameBg.color = board.buttonStateColors[state];
        }
        if (frameSecondBg != null && state < board.buttonStateSecondColors.Length) {
            frameSecondBg.color = board.buttonStateSecondColors[state];
        }
        if (collectButton != null) {
            collectButton.SetActive(index >= 0 && state == 1);
        }
        if (skipButton != null) {
            skipButton.SetActive(index >= 0 && state == 0 && board.AllowWatchAd);
        }
    }

    // The collect button passes true: the player's tap sounds and sparkles here. The chest opening collects the
    // remaining missions with false and plays its own effects.
    public void CollectMission(bool withEffects) {
        MissionsManager.ActiveMission current = MissionsManager.Instance.currentActiveMissions[index];
        if (!current.isDone || current.isCollected || current.isSkipped) {
            return;
        }
        MissionsManager.Instance.CollectMission(index);
        if (withEffects) {
            SoundManager.Instance.Play(SoundManager.Sound.missionCollect);
            ParticlesManager.Instance.ShowParticles(Color.yellow, transform.position, 50);
        }
    }

    // The skip button: marks this mission for the video reward, which PluginsBinding pays through
    // MissionsManager.UnlockMissionByVideoAd.
    public void SkipMissionByVideo() {
        if (index < 0 || !MissionsManager.Instance.missionBoardController.AllowWatchAd) {
            return;
        }
        MissionsManager.Instance.missionToUnlockByVideoAd = index;
        PluginsBinding.Instance.ShowVideo(PluginsBinding.BonusType.unlockMission, 0.5f);
    }
}
