using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Framework.Services;

/// <summary>
/// Scene component of the "Game" scene that sets a round up for the game mode in
/// Configuration.DefaultConfiguration.gameMode (chosen by Initial from its offline fields or the A/B
/// variant): the mode's board and piece generator, the mode's tutorial and the replace-piece booster
/// UI. It starts the board once every Awake has run.
/// </summary>
public class ConfigGameType : MonoBehaviour
{
	private const string INITIAL_TUTORIAL_FINISHED_KEY = "initial_tutorial_finished";

	/// <summary>
	/// The board and piece generator asset of one mode; modes may share a board.
	/// </summary>
	[Serializable]
	public class GameType
	{
		public Configuration.Mode mode;
		public Board board;
		public PieceGenerator pieceGenerator;
	}

	[SerializeField]
	protected GameType[] gameTypes;
	[SerializeField]
	protected MultiPieceTutorial multiPieceTutorial;

	private GameType _gameType;
	private InGameMenu _inGameMenu;
	private TutorialEngine _tutorialEngine;

	public PieceGenerator ConfiguredPieceGen
	{
		get { return _gameType.pieceGenerator; }
	}

	public Board ConfiguredBoard
	{
		get { return _gameType.board; }
	}

	public static bool IsMode(Configuration.Mode mode)
	{
		return Configuration.DefaultConfiguration.gameMode == mode;
	}

	/// <summary>
	/// Must run before the other members are read. Only the configured mode's board stays active.
	/// </summary>
	public void InitializeGameType()
	{
		_gameType = gameTypes.First(gameType => IsMode(gameType.mode));
		foreach (GameType gameType in gameTypes)
		{
			gameType.board.gameObject.SetActive(gameType.board == _gameType.board);
		}
	}

	void Start()
	{
		// Game.Awake has set the tray's spawn controller and restored a saved round by now;
		// StartBoard keeps the restored pieces and spawns the first ones only into empty slots.
		ConfiguredBoard.StartBoard();
	}

	/// <summary>
	/// The three-piece mode has its own scene tutorial; the single-tray modes use TutorialEngine.
	/// Both do nothing once the initial tutorial is finished.
	/// </summary>
	public void InitializeTutorial(Game game, IBlockGenerator blockGenerator, MessageBus messageBus, UIMaskComponent mask, InGameMenu inGameMenu)
	{
		_inGameMenu = inGameMenu;
		if (IsMode(Configuration.Mode.ThreePiece))
		{
			multiPieceTutorial.Initialize(messageBus, ConfiguredBoard);
		}
		else
		{
			_tutorialEngine = new TutorialEngine(game, blockGenerator, messageBus, mask, inGameMenu);
		}
	}

	public bool IsTutorialFinished()
	{
		return ServiceLocator.GetDB().GetBool(INITIAL_TUTORIAL_FINISHED_KEY, false);
	}

	public void SetBoosterQuestionMarkStatus(bool isActive)
	{
		_inGameMenu.questionMarkGO.SetActive(isActive);
	}

	/// <summary>
	/// The booster button (with its price and question mark) stays hidden until this is called.
	/// </summary>
	public void ActivateBoosterInScene()
	{
		_inGameMenu.replacePieceBoosterButton.gameObject.SetActive(true);
	}

	public void DisableBooster()
	{
		_inGameMenu.replacePieceBoosterButton.gameObject.SetActive(false);
	}

	public void SetBoosterPrice(string price)
	{
		_inGameMenu.replacePieceBoosterPriceText.text = price;
	}

	public void SetBoosterButtonStatus(bool isActive)
	{
		_inGameMenu.replacePieceBoosterButton.interactable = isActive;
	}

	/// <summary>
	/// allTypes up to maxUnlockedBlockType are the types the tray's generator already draws from, so
	/// the action leaves the choice of blocks to it.
	/// </summary>
	public IAction GetBoosterAction(Board board, TrashCan trashCan, BlockType[] allTypes, BlockType maxUnlockedBlockType)
	{
		return new ReplacePieceBoosterAction(board, trashCan);
	}
}
