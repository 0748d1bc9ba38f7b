/*
 * Keeps one UI board active at a time: SwitchBoard hides the current board through its controller,
 * shows the target, and records it on a history stack that BackBoard walks back. A pending delayed
 * switch blocks all other switches until its wait ends. Update maps the Escape key to a per-board
 * back or pause action.
 */
using UnityEngine;
using System.Collections;

public class BoardManager : MonoBehaviour
{
	private static BoardManager instance;
	/// <summary>
	/// Found lazily in the scene; returns null while no BoardManager exists.
	/// </summary>
	public static BoardManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (BoardManager)FindObjectOfType(typeof(BoardManager));

				if (instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}

	public Board currentBoard = Board.none;
	public BoardAnim[] boards;
	public bool[] showOver;
	public Stack lastBoards;

	//references
	private Canvas canvas;
	public Shop shop;
	public GameOverBoard gameOverBoard;
	public Transform cameraBG;

	void Awake()
	{
		lastBoards = new System.Collections.Stack();
		canvas = GetComponent<Canvas>();

		// Scales the background's x to the screen width in pixels.
		cameraBG.localScale = new Vector3(Screen.width, cameraBG.localScale.y, cameraBG.localScale.z);

		if (GameDataManager.GetInt(GameDataManager.PrefsType.energyInfinite, 0) == 0)
		{
			EnergyManager.Instance.InfiniteEnergy();
		}

		PluginManager.EnableAllTouchesEvent += EnableCanvas;
		PluginManager.DisableAllTouchesEvent += DisableCanvas;
	}

	void EnableCanvas()
	{
		canvas.targetDisplay = 0;
	}

	/// <summary>
	/// Moving the canvas to the second display takes its UI off the main screen.
	/// </summary>
	void DisableCanvas()
	{
		canvas.targetDisplay = 1;
	}

	private bool delaySwitch;

	public void SwitchBoard(Board toBoard, float delay)
	{
		delaySwitch = true;
		StartCoroutine(SwitchBoardDelay(toBoard, delay));
	}

	/// <summary>
	/// With delay 0 there is no yield, so the coroutine finishes inside StartCoroutine and the
	/// switch happens at once.
	/// </summary>
	IEnumerator SwitchBoardDelay(Board toBoard, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		delaySwitch = false;

		SwitchBoard(toBoard);
	}

	public void SwitchBoard(Board toBoard)
	{
		if (currentBoard == toBoard || delaySwitch)
		{
			if (delaySwitch)
			{
				Debug.LogError("[GalmeLor]: delaySwitch = " + delaySwitch + ", toBoard = " + toBoard);
			}
			return;
		}

		// Returning to a board already in the history clears it: with history [levelSelect,
		// settings], switching to levelSelect leaves [levelSelect].
		if (lastBoards.Contains(toBoard))
			lastBoards.Clear();
		lastBoards.Push(toBoard);
		switch (currentBoard)
		{
			case Board.levelSelect:
				LevelSelectBoardController.Instance.Hide();
				break;

			case Board.gameplay:
				GameplayBoardController.Instance.Hide();
				break;

			case Board.settings:
				Settings.Instance.HandleHide();
				break;
			case Board.shop:
				shop.Hide();
				break;
		}

		currentBoard = toBoard;

		// boards is indexed by the Board value, so its order must match the enum from levelSelect
		// on.
		bool b = boards[(int)currentBoard].dontHideOther;


		for (int i = 0; i < boards.Length; i++)
		{
			if (i == (int)currentBoard)
			{
				// With SettingsDebug.disableGUI on, the gameplay board stays hidden even when it
				// is current.
				if (!SettingsDebug.disableGUI || currentBoard != Board.gameplay)
				{
					boards[i].Show();
				}
			}
			else if (b)
			{
				boards[i].HideControls();
			}
			else
			{
				boards[i].Hide();
			}
		}
		switch (currentBoard)
		{
			case Board.levelSelect:
				LevelSelectBoardController.Instance.Show();
				break;

			case Board.gameplay:
				GameplayBoardController.Instance.Show();
				break;

			case Board.gameOver:
				gameOverBoard.UpdateBoard();
				break;

			case Board.settings:
				Settings.Instance.HandleShow();
				break;

			case Board.shop:
				shop.Show();
				break;

			case Board.energy:
				EnergyManager.Instance.UpdateBoard();
				break;

			case Board.missions:
				MissionsManager.Instance.missionBoardController.UpdateBoard(true);
				break;

			case Board.diamondShop:
				DiamondShopController.Instance.UpdateBoard();
				break;
		}
	}

	/// <summary>
	/// The top entry is the current board, so the second pop gives the previous one, which
	/// SwitchBoard pushes again: [levelSelect, shop] becomes [levelSelect]. With fewer than two
	/// entries Pop throws.
	/// </summary>
	public void BackBoard()
	{
		lastBoards.Pop();
		Board b = (Board)lastBoards.Pop();
		SwitchBoard(b);
	}

	void Update()
	{
		// Escape is the Android back key in Unity. Boards not listed (loading, shopTutorial, none)
		// ignore it, and so does a canvas taken off the screen while touches are disabled.
		if (Input.GetKeyDown(KeyCode.Escape) && canvas.targetDisplay == 0)
		{
			switch (currentBoard)
			{
				case Board.levelSelect:
					SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
					SwitchBoard(Board.exit);
					break;

				// While playing and already paused, Escape does nothing here.
				case Board.gameplay:
					if (!GameManager.Instance.IsPlaying)
						GameManager.Instance.ShowLevelsBoard();
					else if (!GameManager.Instance.paused)
						GameManager.Instance.SetPause(true);
					break;

				case Board.gameOver:
					GameManager.Instance.ShowLevelsBoard();
					break;

				case Board.settings:
					GameManager.Instance.BackButton();
					break;

				case Board.shop:
				case Board.rateMe:
				case Board.tutorial:
				case Board.missions:
				case Board.diamondShop:
				case Board.registerLocalNotifications:
				case Board.languages:
					GameManager.Instance.BackButton();
					break;

				case Board.exit:
					GameManager.Instance.BackButton();
					break;

				case Board.pause:
					GameManager.Instance.SetPause(false);
					break;

				case Board.energy:
					GameManager.Instance.BackButton();
					break;
			}
		}
	}

	/// <summary>
	/// none is -1 so that levelSelect starts at 0, matching the boards indices.
	/// </summary>
	public enum Board
	{
		none = -1, levelSelect, gameplay, gameOver, settings, shop, exit, pause, energy, rateMe, loading, tutorial, missions, diamondShop, registerLocalNotifications, languages, shopTutorial
	}
}
