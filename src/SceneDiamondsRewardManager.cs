/*
 * Manages one-time diamond rewards for each level. Start builds four path diamonds at fixed path
 * percentages and hides them. When a level finishes loading, it shows the diamonds not yet
 * claimed, and when the level unloads it hides them all. Claiming a reward shows particles, adds
 * diamonds to the mission board, logs analytics by reward kind, and stores a per-level flag in
 * player prefs so each reward is paid once.
 */
using UnityEngine;

public class SceneDiamondsRewardManager : MonoBehaviour
{
	static SceneDiamondsRewardManager instance;

	public DiamondOnPath diamond;

	DiamondOnPath[] diamonds;

	/// <summary>
	/// Indexed by LevelDiamondRewardType, so the eight entries follow the enum order: four progress
	/// rewards of 25, the crowns at 20, 30 and 50, and perfectCombo at 100.
	/// </summary>
	int[] diamondsRewardsValues = new int[] { 25, 25, 25, 25, 20, 30, 50, 100};
	/// <summary>
	/// Path percentages for the path diamonds; this array's length sets how many are created.
	/// </summary>
	int[] diamondsOnPercent = new int[] { 20, 40, 60, 80 };

	void Start()
	{
		diamonds = new DiamondOnPath[diamondsOnPercent.Length];

		for(int i = 0; i < diamonds.Length; i++)
		{
			if(i == 0)
			{
				// Slot 0 reuses the diamond assigned in the inspector; the rest are clones
				// parented here with local transform kept.
				diamonds[i] = diamond;
			}
			else
			{
				diamonds[i] = Instantiate(diamond);
				diamonds[i].transform.SetParent(transform, false);
			}
		}

		for (int i = 0; i < diamonds.Length; i++)
		{
			// The index passed here doubles as the reward id, so path diamonds 0 to 3 line up with
			// progress_1 to progress_4.
			diamonds[i].Init(diamondsOnPercent[i], i);
			diamonds[i].Hide();
		}

		LevelManager.Instance.OnLevelLoadIsDone += HandleLevelLoadIsDone;
		LevelManager.Instance.OnLevelUnload += HandleLevelUnload;
	}

	void HandleLevelLoadIsDone(int levelID)
	{
		for (int i = 0; i < diamonds.Length; i++)
		{
			// The check uses the current level id, so after a replay only unclaimed diamonds
			// reappear.
			if(!RewardWasUsed(i))
			{
				diamonds[i].ShowOnPath();
			}
		}
	}

	void HandleLevelUnload()
	{
		for (int i = 0; i < diamonds.Length; i++)
		{
			diamonds[i].Hide();
		}
	}

    public void AddDiamondOnPath(int sceneDiamondID, Vector3 particlesPosition)
    {
        // The scene diamond id is cast straight to the enum, so id 2 pays the progress_3 value.
        AddDiamondsRewardIfNeed((LevelDiamondRewardType)sceneDiamondID, particlesPosition);
    }

	public void AddDiamondsRewardIfNeed(LevelDiamondRewardType type, Vector3 particlesPosition)
	{
        // A claimed reward returns before any particles, currency or logging.
        if(RewardWasUsed((int)type))
		{
			return;
		}

		int diamondsRewardValue = diamondsRewardsValues[((int)type)];

        ParticlesManager.Instance.ShowDiamondsAnim(particlesPosition, diamondsRewardValue, true);	

		MissionsManager.Instance.missionBoardController.Diamonds += diamondsRewardValue;	

        switch(type)
        {
            case LevelDiamondRewardType.progress_1:
            case LevelDiamondRewardType.progress_2:
            case LevelDiamondRewardType.progress_3:
            case LevelDiamondRewardType.progress_4:

                EventManager.LogResourcessEvent(GACurrencyDef.diamonds,
                                                GAResourceFlowType.Source, 
                                                EventManager.ResourceItemType.progression,
                                                EventManager.ResourceItemID.in_game_diamond_collect,
                                                diamondsRewardValue);

                ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.level_progression, diamondsRewardValue);

                break;

            case LevelDiamondRewardType.crown_1:
			case LevelDiamondRewardType.crown_2:
			case LevelDiamondRewardType.crown_3:
				
                EventManager.LogResourcessEvent(GACurrencyDef.diamonds,
                                                GAResourceFlowType.Source,
                                                EventManager.ResourceItemType.progression,
                                                EventManager.ResourceItemID.crown_bonus,
                                                diamondsRewardValue);

                ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.level_crown, diamondsRewardValue);

                break;

			case LevelDiamondRewardType.perfectCombo:

                EventManager.LogResourcessEvent(GACurrencyDef.diamonds,
                                                GAResourceFlowType.Source, 
                                                EventManager.ResourceItemType.progression,
                                                EventManager.ResourceItemID.perfect_bonus,
                                                diamondsRewardValue);

                ExponeaManager.Instance.TrackRewardEvent(ExponeaManager.RewardName.diamonds, ExponeaManager.RewardCauseType.level_perfect_combo, diamondsRewardValue);

                break;
        }

	    // The flag is written only after payment and logging.
	    SetRewardAsUsed((int)type); 
	}

    bool RewardWasUsed(int rewardID)
    {
		// The key combines reward id and level, for example reward 5 on level 12 gives "rev5-12";
		// a missing key defaults to 0, meaning unclaimed.
		return GameDataManager.PlayerPrefsGetInt("rev" + rewardID + "-" + GameManager.Instance.currentLevelID, 0) == 1;
    }

    void SetRewardAsUsed(int rewardID)
    {
		GameDataManager.PlayerPrefsSetInt("rev" + rewardID + "-" + GameManager.Instance.currentLevelID, 1);
    }

	public enum LevelDiamondRewardType
	{
		progress_1,
		progress_2,
		progress_3,
		progress_4,
		crown_1,
		crown_2,
		crown_3,
		perfectCombo
	}

	public static SceneDiamondsRewardManager Instance
	{
		get
		{
			if (instance == null)
			{
				// Found lazily in the scene; returns null when no instance exists.
				instance = FindObjectOfType(typeof(SceneDiamondsRewardManager)) as SceneDiamondsRewardManager;
				if (instance == null)return null;
			}
			return instance;
		}
	}
}
