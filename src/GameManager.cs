/*
 * Runs a flick-chess match as one persistent MonoBehaviour, driven by a state machine of menu,
 * settings, board overview, piece view, result screen and pause menu. Update calls
 * UpdateStateMachine, which runs the current state's handler in an INIT, UPDATE or EXIT phase;
 * ChangeState only records the target, so each switch takes effect over the next frames. In board
 * and piece views each turn goes to a human, who taps and swipes, or to an AIManager, whose chosen
 * swipe is replayed automatically; either way FlickPiece applies an impulse to a piece's
 * Rigidbody. UpdateEndOfTurn and UpdateEndOfGame poll every piece each frame to pass the turn and
 * to detect a side with no usable piece. A timed tutorial locks and unlocks controls, and settings
 * persist through PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using ChartboostSDK;
using UnityStandardAssets.Cameras;

public class GameManager : MonoBehaviour 
{
	// CONSTANTS
	private const int IS_HUMAN = 0;
	/// <summary>
	/// IS_HUMAN and IS_CPU are the values held in currentPlayer, which initTurn sets for the side
	/// about to move.
	/// </summary>
	private const int IS_CPU = 1;

	/// <summary>
	/// PIECE_TAG and BOARD_NAME are the tag and object name for pieces and the board.
	/// </summary>
	public const string PIECE_TAG = "Piece";
	public const string BOARD_NAME = "Board";
	/// <summary>
	/// Turn texts shown in the player indicator and on the result screen.
	/// </summary>
	public const string TEXT_TURN_WHITE = "Player 1";
    public const string TEXT_TURN_BLACK = "Player 2";
	public const string TEXT_CPU = "CPU";
	public const string TEXT_END = " wins!";
	/// <summary>
	/// Texts shown by the tutorial steps and hints.
	/// </summary>
	public const string TEXT_WELCOME_TO_FLICK_CHESS = "Welcome to Flick Chess!";
	public const string TEXT_YOUR_FIRST_FLICK = "Your first Flick";
	public const string TEXT_YOUR_FIRST_FLICK_CONGRATULATIONS = "Congrats!";
	public const string TEXT_FLICK_STRENGTH = "Remember: longer the swipe stronger the Flick!";
	public const string TEXT_GAME_OBJECTIVE = "Knock down every opponent piece\nto win";
	public const string TEXT_TAP_TO_SELECT = "Tap a piece to play!";
	public const string TEXT_AIM_WITH_THE_ARROWS = "Use arrows to aim";
	public const string TEXT_POWER_TO_SHOOT = "Tap & Hold over piece to flick!";
	public const string TEXT_SWIPE_TO_FLICK = "Swipe piece to flick!";
	public const string TEXT_SWIPE_DOWN_FOR_BOARD = "Swipe down for board!";
	public const string TEXT_DRAG_TO_ROTATE_CAMERA = "Drag sideways to aim!";
	public const string TEXT_DRAG_TO_PAN_AROUND = "Drag to pan around!";
	public const string TEXT_CAMERA_CONTROLS = "Camera controls";
	public const string TEXT_CAMERA_ZOOM = "Pinch to zoom!";
	public const string TEXT_CAMERA_DRAG = "Drag to move around!";
	public const string TEXT_CAMERA_RESET = "Double-tap to reset!";
	//
	public const string LAYER_DEFAULT = "Default";
	/// <summary>
	/// These layer names go through LayerMask.NameToLayer, so they must match the project's layer
	/// names exactly.
	/// </summary>
	public const string LAYER_IGNORE_RAYCAST = "Ignore Raycast";
	public const string LAYER_PIECE = "Piece";
	public const string LAYER_EXPLOSION = "Explosion";
	public const string LAYER_BOARD = "Board";
	//
	public const string PIECE_SELECTOR_HIT_HIGHLIGHT = "Piece - Hit Highlight";
	public const string PIECE_SELECTOR_HIT_HIGHLIGHT_MARK = "Hit Highlight - Mark";
	public const string PIECE_SELECTOR_HIT_LIGHT = "Hit Highlight - Light";
	//
	public const string PIECE_SELECTOR = "Piece Selector";
	/// <summary>
	/// These names, like the hit highlight names above them, are looked up with GameObject.Find in
	/// Awake, so the scene must contain active objects with exactly these names.
	/// </summary>
	public const string PIECE_SELECTOR_MARK = "Selector - Mark";
	public const string PIECE_SELECTOR_LIGHT = "Selector - Light";
	public const string PIECE_DIRECTION_MARK = "Piece - Direction";
	public const string SWIPE_PATH = "Swipe Path";
	public const string CAMERA_PAUSE_PIVOT = "Camera - Pause Pivot";
	public const string CAMERA_PIECE = "Camera - Piece";
	public const string CAMERA_BOARD_WATCH_POINT = "Camera – Watch Point";
	//
	private const float powerStep = 1f;
	//
	public GameObject testPiece = null;
	public GameObject followCameraGameObject = null;
	public GameObject topCameraGameObject = null;

	public Material selectedMaterial = null;
	private Material currentPieceMaterial = null;
	/// <summary>
	/// Materials picked in SeeThroughGameObject: one per side for a visible piece, and one for a
	/// piece hidden because it blocks the view.
	/// </summary>
	public Material materialPieceVisible = null;
	public Material materialPieceNotvisible = null;
	public Material materialPieceVisiblePlayer2 = null;
	public Material materialPieceDeath = null;
	
	// HUD SPRITES
	[Header("HUD Sprites")]
	public Sprite spritePlayer1 = null;
	/// <summary>
	/// Each per-player pair is picked by isPlayer1Turn in SetPlayerSprite.
	/// </summary>
	public Sprite spritePlayer2 = null;
	public Sprite spritePausePlayer1 = null;
	public Sprite spritePausePlayer2 = null;
	public Sprite spriteBoardPlayer1 = null;
	public Sprite spriteBoardPlayer2 = null;
	public Sprite spriteFlickRightPlayer1 = null;
	public Sprite spriteFlickRightPlayer2 = null;
	public Sprite spriteFlickLeftPlayer1 = null;
	public Sprite spriteFlickLeftPlayer2 = null;
	public Sprite spriteAimPlayer1 = null;
	public Sprite spriteAimPlayer2 = null;
	public Sprite spritePlayerVsAI = null;
	public Sprite spritePlayerVsPlayer = null;
	public Sprite spriteAIVsAI = null;
	public Sprite spriteSoundOn = null;
	public Sprite spriteSoundOff = null;

	// VARIABLES
	private FreeLookCam followCameraScript = null;

	/// <summary>
	/// The side to move. EndOfTurn flips it, and GoToMainMenu and TriggerRestartGame set it back to
	/// true; it also chooses the AI, sprites and camera side.
	/// </summary>
	private bool isPlayer1Turn = true;
	private bool isPlayer1Winner = false;
	private bool isGameStarted = false;
	private bool isLevel = false;
	private Piece player1LastPiece = null;
	private Piece player2LastPiece = null;
	//
	private bool flicked = false;
	/// <summary>
	/// selectedPiece is the piece the camera follows and the one that gets flicked. SelectPiece
	/// sets it and clears flicked; FlickPiece sets flicked, after which the piece can't be flicked
	/// again and the turn ends once it comes to rest.
	/// </summary>
	private Piece selectedPiece = null;
	//
	private List<Piece> player1Pieces = new List<Piece>();
	/// <summary>
	/// Both side lists are filled once by SetupPieces from allPieces, split by Piece.isPlayer1; the
	/// AIs receive these same list objects.
	/// </summary>
	private List<Piece> player2Pieces = new List<Piece>();
	private Piece[] allPieces = null;

	// CAMERA
	private GameObject cameraPausePivot = null;
	/// <summary>
	/// Scene objects looked up by name in Awake: the pause-camera pivot, the camera that orbits the
	/// selected piece, and the point the board camera watches.
	/// </summary>
	private GameObject cameraPiece = null;
	private GameObject cameraBoardWatchPoint = null;
	[Header("Cameras")]
	public GameObject cameraPieceRoot = null;

	// PIECE HIGHLIGHT OBJECTS
	private GameObject pieceHitHighlight = null;
	private GameObject pieceHitHighlightMark = null;
	private GameObject pieceHitHighlightLight = null;
	//
	private GameObject pieceSelector = null;
	private GameObject pieceSelectorMark = null;
	private GameObject pieceSelectorLight = null;
	//
	private GameObject pieceDirectionMark = null;
	/// <summary>
	/// The swipe path is a LineRenderer that draws the points collected in swipePathPoints.
	/// </summary>
	private GameObject swipePath = null;
	private LineRenderer swipePathLineRenderer = null;

	private Image imageResultScreenPlayer = null;
	private Text textResultScreenTitle = null;
	private Text textStrengthText = null;
	private Text textAccuracyText = null;

	/// <summary>
	/// A piece whose world Y drops below this value is treated as off the board and disabled in
	/// UpdateEndOfTurn.
	/// </summary>
	private float boardOffsetYTolerance = -2f;

	/// <summary>
	/// The Camera under the follow rig; SetupPieces passes it to both AIs, and
	/// UpdateStateInitialize uses it to measure pan limits.
	/// </summary>
	private Camera cameraFollower = null;

    [Header("SOUND setting")]
    public AudioClip musicTitle = null;
    public AudioClip music_ingame1 = null;
    public AudioClip music_win = null;
    public AudioClip music_lose = null;
    public AudioClip sfxButton = null;
    public AudioClip sfxHit = null;
    public AudioClip sfxExplosion = null;
    public AudioClip sfxSwipe = null;
    public AudioClip sfxFlick = null;
    public AudioClip sfxCosmosSuck = null;

    [Header("AI Setting")]
    public GameObject blackAI = null;
    public GameObject whiteAI = null;
    /// <summary>
    /// Whether the side to move is human or CPU, set by initTurn from playMode and isPlayer1Turn.
    /// </summary>
    private int currentPlayer = IS_HUMAN;

    /// <summary>
    /// Overwritten by LoadSettings from PlayerPrefs; the member order matters because
    /// TriggerActionToggleMultiplayer cycles by incrementing it.
    /// </summary>
    public PLAYMODE playMode = PLAYMODE.HUMAN_CPU;

    /// <summary>
    /// The AIManager playing the current turn, or null on a human turn.
    /// </summary>
    private AIManager currentAIScript = null;

    private float pieceHoldTime;


    /// <summary>
    /// Unit aim direction on the horizontal plane, recomputed each piece-view frame from the camera
    /// position.
    /// </summary>
    private Vector3 flickDirection = Vector3.zero;
    /// <summary>
    /// The aim line is drawn at this height and is at most this long.
    /// </summary>
    private float pieceDirectionMarkHeight = 0.5f;
    private float pieceDirectionMarkLength = 13f;
    private float ACCURACY_ERROR_MAXIMUM_ANGLE = 45f;
    private float DEFAULT_FLICK_HEIGHT_PERCENTAGE = 0.33f;
    public static GameManager instance = null;
    /// <summary>
    /// Fraction of the mesh height used as the push height for human flicks; AI flicks pass their
    /// own value.
    /// </summary>
    private float flickHeightPercentage = 0.33f;

    private float FLICK_POINT_TOP_OFFSET_PERCENTAGE = 0.35f;
    private float FLICK_POINT_BOTTOM_OFFSET_PERCENTAGE = 0.15f;

    private Vector3 cameraInPieceYPosition;

    private bool showTutorialAim = true;
    private bool showTutorialShoot = true;
    private bool showTutorialSwipeToFlickPlayer1 = true;
    private bool showTutorialSwipeToFlickPlayer2 = true;
    private bool showTutorialTapToSelectPlayer1 = true;
    private bool showTutorialTapToSelectPlayer2 = true;



    private WINNER currentWinner;
    /// <summary>
    /// Phase of the current state. ChangeState sets EXIT when the state changes, and
    /// UpdateStateMachine then moves it on to INIT and UPDATE.
    /// </summary>
    private int currentStateAction = STATE_ACTION_INIT;
    private int currentSubState = -1;
    /// <summary>
    /// Phases run by each state handler: INIT once on entry, UPDATE every frame after, EXIT once
    /// when leaving.
    /// </summary>
    private const int STATE_ACTION_INIT = 0;
    private const int STATE_ACTION_UPDATE = 1;
    private const int STATE_ACTION_EXIT = 2;

    /// <summary>
    /// State ids. STATE_NONE is the value before Start and is also the default for the remembered
    /// states.
    /// </summary>
    private const int STATE_NONE = -1;
    private const int STATE_INITIALIZE = 0;
    private const int STATE_MENU = 1;
    private const int STATE_SETTINGS = 2;
    private const int STATE_BOARD = 3;
    private const int STATE_PIECE = 4;
    private const int STATE_END_OF_GAME = 5;
    private const int STATE_IGM = 6;
    /// <summary>
    /// The board or piece state to return to from the pause menu; only TriggerMenuButtonPressed and
    /// TriggerIGMButtonPressed set it.
    /// </summary>
    private int stateBeforePause = STATE_NONE;
    private int previousState = STATE_NONE;
    private int currentState = STATE_NONE;
    /// <summary>
    /// Steps of an AI turn in the piece view: wait for the camera, turn toward the target, replay
    /// the swipe, or pick up an unusable piece.
    /// </summary>
    private const int SUBSTATE_FLICK_TRANSITION = 0;
    private const int SUBSTATE_FLICK_ROTATING = 1;
    private const int SUBSTATE_FLICK_SWIPING = 2;
    private const int SUBSTATE_FLICK_PICKUP = 3;

    private bool isStartupTips = true;
    private bool isTransparencyOcclusion = true;
    private bool isBoardRotation = true;
    private bool isInvertedCamera = false;

    /// <summary>
    /// When true, CanSelectPiece accepts pieces that aren't usable, so that they can be picked up
    /// with the pickup button.
    /// </summary>
    private bool isSettingPickupPiece = true;
    /// <summary>
    /// Control locks set by tutorial steps; the step TUTORIAL_STATE_NONE clears all of them.
    /// </summary>
    private bool isLockPieceSelection = false;
    private bool isLockSwipeDownForBoard = false;
    private bool isLockBoardCameraMovement = false;
    private bool isLockCameraDrag = false;
    private bool isLockCameraReset = false;
    private bool isLockFlick = false;

    /// <summary>
    /// Time of the last press, used by UpdateBoardSwipeControls to detect a double tap.
    /// </summary>
    private float lastClickTime;

    /// <summary>
    /// Awake turns vSync off, because Unity ignores Application.targetFrameRate while vSync is on.
    /// </summary>
    private const int TARGET_FPS = 45;

    private Text tutorialTextInfoHeader = null;
    private Text tutorialTextInfoTitle = null;
    private Text tutorialTextInfoBody = null;

    private GameObject tutorialTextInfoNextButtonGameObject = null;
    /// <summary>
    /// Cleared whenever ShowInfoHUD is called.
    /// </summary>
    private bool isTutorialNextButtonPressed = false;

    /// <summary>
    /// Highest tutorial step left so far; SetupTutorialState updates it from the step being
    /// replaced, before switching.
    /// </summary>
    private int maximumTutorialShown = -1;

    /// <summary>
    /// Tutorial steps. Each call to SetupTutorialState shows one step and queues the next in
    /// nextTutorialState, so a step only shows when SetupNextTutorial fires.
    /// </summary>
    private const int TUTORIAL_STATE_NONE = -1;
    private const int TUTORIAL_STATE_WELCOME = 0;
    private const int TUTORIAL_STATE_TAP_TO_SELECT = 1;
    private const int TUTORIAL_STATE_DRAG_TO_AIM = 2;
    private const int TUTORIAL_STATE_SWIPE_TO_FLICK = 3;
    private const int TUTORIAL_STATE_FLICK_CONGRATS = 4;
    private const int TUTORIAL_STATE_FLICK_CONGRATS_CLEAN_UP = 5;
    private const int TUTORIAL_STATE_BOARD_ZOOM = 6;
    private const int TUTORIAL_STATE_BOARD_PAN = 7;
    private const int TUTORIAL_STATE_BOARD_RESET = 8;
    private const int TUTORIAL_STATE_SWIPE_DOWN_FOR_BOARD = 9;
    private const int TUTORIAL_STATE_FLICK_POINT = 10;
    private const int TUTORIAL_STATE_EXPLOSION = 11;
    /// <summary>
    /// No step is shown at first and the welcome step is queued; TriggerActionToggleMultiplayer
    /// queues it again when HUMAN_CPU is chosen.
    /// </summary>
    private int currentTutorialState = TUTORIAL_STATE_NONE;
    private int nextTutorialState = TUTORIAL_STATE_WELCOME;

    /// <summary>
    /// Ints stored in PlayerPrefs for boolean settings.
    /// </summary>
    private int SETTING_ON = 1;
    private int SETTING_OFF = 0;

    private float currentFlickTime = 0f;
    /// <summary>
    /// Field-of-view range: 60 is the close piece view, 90 the board view. Zooming maps camera
    /// height onto this range.
    /// </summary>
    private const float MAX_FIELD_OF_VIEW = 90f;
    private const float MIN_FIELD_OF_VIEW = 60f;
	private float HIDING_PIECE_DISTANCE_TOLERANCE = 0.9f;
    /// <summary>
    /// Camera-height range allowed while zooming the board view.
    /// </summary>
    private const float MAX_ZOOM_VALUE = 13f;
    private const float MIN_ZOOM_VALUE = 4f;
    private float CAMERA_PIECE_ROTATION_X = 27.9f;
    /// <summary>
    /// Longest swipe, in seconds. A held human swipe counts as released after this long, and an
    /// automatic swipe ends by then at the latest.
    /// </summary>
    private const float LIMIT_FLICK_TIME = 1f;
    private const float DEFAULT_SPEED_PAN = 0.5f;
    /// <summary>
    /// Per-frame mouse axis size above which a board drag counts as a pan and not as a tap.
    /// </summary>
    private const float SIGNIFICANT_MOVEMENT_MINIMUM_VALUE = 0.01f;

    /// <summary>
    /// SWIPE_MODE_LINE moves the automatic pointer along a straight line; updateAutoSwipe resets
    /// the mode to NONE when it finishes.
    /// </summary>
    private const int SWIPE_MODE_NONE = -1;
    private const int SWIPE_MODE_LINE = 0;

    /// <summary>
    /// World points for the swipe path; each screen point is placed one unit along its camera ray,
    /// so the line sits just in front of the camera.
    /// </summary>
    private List<Vector3> swipePathPoints = new List<Vector3>();
    private int swipeLineMode = SWIPE_MODE_NONE;
    /// <summary>
    /// Seconds an automatic swipe would take to reach its end point at constant speed.
    /// </summary>
    private float swipeAutoDuration = 0f;
    private Vector3 targetPointer = Vector3.zero;

    /// <summary>
    /// Analytics counters: playSession holds the start time during a match and the match duration
    /// on the result screen.
    /// </summary>
    private float timeSessionStart;
    private string sessionStartFrom = "Launch";
    private float playSession = 0;
    private float playBoardSession = 0;
    private float playActionSession = 0;
    private int playturnCount = 0;
    private int playFlickCount1 = 0;
    private int playFlickCount2 = 0;
    private int playSelectCount1 = 0;
    private int playSelectCount2 = 0;

    /// <summary>
    /// Layers that the swipe ray can hit when it turns screen positions into world points; a ray
    /// that misses these layers gives no world point.
    /// </summary>
    [Header("Swipe")]
    public LayerMask swipeScreenToWorldCalculationLayer;
	
	[Header("Tutorial")]
	public GameObject tutorialTapToSelectPieceGameObject = null;
	/// <summary>
	/// The Piece on tutorialTapToSelectPieceGameObject; the tap-to-select step highlights it, and
	/// it is the only piece selectable while selection is locked.
	/// </summary>
	private Piece tutorialTapToSelectPiece = null;
	/// <summary>
	/// Countdown in seconds before the queued tutorial step is shown; updateTutorial decrements it.
	/// </summary>
	private float currentTimerToNextTutorial = 0f;
	private float m_TurnSpeed = 1.5f;

	/// <summary>
	/// pointerStart and currentPointer are screen positions in pixels.
	/// lastValidPointInWorldForSwipe keeps the last world point the swipe ray hit, so a release off
	/// the swipe surface still has an end.
	/// </summary>
	private Vector3 pointerStart = Vector3.zero;
	private Vector3 currentPointer = Vector3.zero;
	private Vector3 lastValidPointInWorldForSwipe = Vector3.zero;
	/// <summary>
	/// Swipe extent as a fraction of screen width and height; it keeps its value until the next
	/// release or the piece view's INIT.
	/// </summary>
	private float deltaX = 0;
	private float deltaY = 0;
	/// <summary>
	/// World-space vector from swipe start to swipe end; FlickPiece takes its direction and length.
	/// </summary>
	private Vector3 swipeDelta = Vector3.zero;
	/// <summary>
	/// draggingSelectedPiece is true when the current press began on the selected piece;
	/// movingCamera is true once a press has started turning the camera.
	/// </summary>
	private bool draggingSelectedPiece = false;
	private bool movingCamera = false;

	/// <summary>
	/// Pointer phases for GetPieceTapped: pressed this frame, held, or released this frame.
	/// </summary>
	private const int POINTER_STATE_DOWN = 0;
	private int POINTER_STATE_HELD = 1;
	private int POINTER_STATE_UP = 2;
	/// <summary>
	/// State for UpdateInputSync, which steps through the SYNC values below.
	/// </summary>
	private int inputStateSync = SYNC_NONE;

	private const int SYNC_NONE = 0;
	private const int SYNC_PRESSED = 1;
	private const int SYNC_DRAG = 2;
	private const int SYNC_RELEASE = 3;
	
	private float m_LookAngle = 0.0f;          // The rig's y axis rotation.
	private float zoomLastValue = 0.0f;
	private float currentZOOMValue = 4f;
	/// <summary>
	/// Half-extents of the board pan area in X and Z, rescaled once in UpdateStateInitialize.
	/// </summary>
	private float PANLIMITX = 20f;
	private float PANLIMITZ = 12f;
	/// <summary>
	/// Reset on each press; it latches true once a drag exceeds SIGNIFICANT_MOVEMENT_MINIMUM_VALUE.
	/// </summary>
	private bool significantMovement = false;
	/// <summary>
	/// Scales panning and zooming; it is loaded from and saved to PlayerPrefs via the touch-speed
	/// slider.
	/// </summary>
	private float touchSpeed = DEFAULT_SPEED_PAN;
	/// <summary>
	/// Two presses less than this many seconds apart reset the board camera.
	/// </summary>
	private const float TIME_DOUBLE_CLICK_THRESHOLD = 0.3f;

	/// <summary>
	/// Horizontal unit direction of the last flick, kept for the debug rays.
	/// </summary>
	private Vector3 swipeVector;

	/// <summary>
	/// Guard for EndOfTurn; FlickPiece, PickupSelectedPiece and the tutorial clean-up step clear
	/// it.
	/// </summary>
	private bool endOfTurnCalled = false;
	/// <summary>
	/// Member names become PlayerPrefs keys through ToString, so renaming a member changes its key
	/// and drops the stored value.
	/// </summary>
	private enum PLAYER_PREFERENCES {
		SOUND, 
		SCREEN_ROTATION,
		GAME_MODE,
		INVERTED_CAMERA,
		STARTUP_TIPS,
		SPEED_TOUCH
	}

	/// <summary>
	/// When false, SetupAds and showInterstitial do nothing.
	/// </summary>
	[Header("ADS Setting")]
	public bool EnableADS = true;

    /// <summary>
    /// Stored in PlayerPrefs as its int value, and cycled in this order by
    /// TriggerActionToggleMultiplayer.
    /// </summary>
    public enum PLAYMODE 
	{
		HUMAN_CPU, HUMAN_HUMAN, CPU_CPU
	}

	/// <summary>
	/// Set when the game ends and read by the result screen and the match summary.
	/// </summary>
	private enum WINNER
	{
		NONE, WHITE, BLACK
	}


    #region Initialization

    /// <summary>
    /// Keeps the first instance in the static instance field and destroys the GameObject of any
    /// later one; then it caches scene objects and sets the UI to the menu layout.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }

        // Keeps the manager alive across scene loads, together with the objects it has cached.
        DontDestroyOnLoad(gameObject);

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = TARGET_FPS;
		
		// GameObject.Find only finds active objects, so these lookups must happen before the
		// SetActive(false) calls below hide them.
		cameraPausePivot = GameObject.Find(CAMERA_PAUSE_PIVOT);
		cameraPiece = GameObject.Find(CAMERA_PIECE);
		cameraBoardWatchPoint = GameObject.Find(CAMERA_BOARD_WATCH_POINT);

		pieceHitHighlight = GameObject.Find(PIECE_SELECTOR_HIT_HIGHLIGHT);
		pieceHitHighlightLight = GameObject.Find(PIECE_SELECTOR_HIT_LIGHT);
		pieceHitHighlightMark = GameObject.Find(PIECE_SELECTOR_HIT_HIGHLIGHT_MARK);
		
		pieceSelector = GameObject.Find(PIECE_SELECTOR);
		pieceSelectorMark = GameObject.Find(PIECE_SELECTOR_MARK);
		pieceSelectorLight = GameObject.Find(PIECE_SELECTOR_LIGHT);
		
		pieceDirectionMark = GameObject.Find(PIECE_DIRECTION_MARK);



		pieceSelector.SetActive(false);
		pieceHitHighlight.SetActive(false);
		pieceDirectionMark.SetActive(false);

		swipePath = GameObject.Find(SWIPE_PATH);
		swipePathLineRenderer = swipePath.GetComponent<LineRenderer>();

		// Relies on GUIManager.instance already being set when this Awake runs.
		imageResultScreenPlayer = GUIManager.instance.imagePlayerIndicatorResultScreen.GetComponent<Image>();
		textResultScreenTitle = GUIManager.instance.textResultScreenTitle.GetComponent<Text>();

		followCameraScript = followCameraGameObject.GetComponent<FreeLookCam>();
		cameraFollower = followCameraGameObject.GetComponentInChildren<Camera>();

		tutorialTextInfoHeader = GUIManager.instance.textInfoHeader.GetComponent<Text>();
		tutorialTextInfoTitle = GUIManager.instance.textInfoTitle.GetComponent<Text>();
		tutorialTextInfoBody = GUIManager.instance.textInfoBody.GetComponent<Text>();

		// tutorialTapToSelectPieceGameObject must be assigned and must carry a Piece.
		tutorialTapToSelectPiece = tutorialTapToSelectPieceGameObject.GetComponent<Piece>();

		SetupPlayerSprites();
		SetGameModeSprite();
		
		// Starts on the menu background with every other HUD group hidden; the menu items
		// themselves appear in the menu state's INIT.
		ShowMenuBackground(true);
		ShowMenuItems(false);
		ShowSettingsItems(false);
		ShowPlayerInformation(false);
        ShowIGMItems(false);
		ShowRSItems(false, false, false);
		ShowHints(false);
		ShowInfoHUD(false);

		GUIManager.instance.buttonPickup.SetActive(false);
		GUIManager.instance.buttonPause.SetActive(false);

		swipePath.SetActive(false);
	}
	
	/// <summary>
	/// Runs after every Awake, so cached objects and GUIManager are ready; it loads settings and
	/// queues the initialize state, which first runs on the next Update.
	/// </summary>
	private void Start () 
	{   
		LoadSettings();
		ChangeState(STATE_INITIALIZE);
	}
	
	/// <summary>
	/// Reads each setting from PlayerPrefs with its default (inverted camera off; board rotation,
	/// sound and tips on; touch speed 0.5) and pushes it into both the field and its UI control.
	/// </summary>
	private void LoadSettings()
	{
		Toggle toggleInvertedCamera = GUIManager.instance.buttonReverseDrag.GetComponent<Toggle>();
		if (toggleInvertedCamera != null)
		{
			bool invertedCameraSetting = (PlayerPrefs.GetInt(PLAYER_PREFERENCES.INVERTED_CAMERA.ToString(), SETTING_OFF) == SETTING_ON);
			toggleInvertedCamera.isOn = invertedCameraSetting;
			isInvertedCamera = invertedCameraSetting;
		}
		
		Toggle toggleRotationCamera = GUIManager.instance.buttonBoardRotation.GetComponent<Toggle>();
		if (toggleRotationCamera != null)
		{
			bool screenRotationSetting = (PlayerPrefs.GetInt(PLAYER_PREFERENCES.SCREEN_ROTATION.ToString(), SETTING_ON) == SETTING_ON);
			toggleRotationCamera.isOn = screenRotationSetting;
			isBoardRotation = screenRotationSetting;
		}

		bool soundSetting = (PlayerPrefs.GetInt(PLAYER_PREFERENCES.SOUND.ToString(), SETTING_ON) == SETTING_ON);
		SoundManager.instance.soundOn = soundSetting;
		SetSoundSprite();

		Toggle toggleTips = GUIManager.instance.buttonTips.GetComponent<Toggle>();
		if (toggleTips != null)
		{
			bool tipsSetting = (PlayerPrefs.GetInt(PLAYER_PREFERENCES.STARTUP_TIPS.ToString(), SETTING_ON) == SETTING_ON);
			toggleTips.isOn = tipsSetting;
			isStartupTips = tipsSetting;
		}

		// Includes inactive children because the settings items are still hidden at this point.
		Slider[] sliders = GUIManager.instance.sliderTouchSpeed.GetComponentsInChildren<Slider>(true);		
		if (sliders != null) 
		{
			touchSpeed = PlayerPrefs.GetFloat(PLAYER_PREFERENCES.SPEED_TOUCH.ToString(), DEFAULT_SPEED_PAN);
			sliders[0].value = touchSpeed;
		}

        // The default value 0 casts to PLAYMODE.HUMAN_CPU.
        playMode = (PLAYMODE)PlayerPrefs.GetInt(PLAYER_PREFERENCES.GAME_MODE.ToString(), IS_HUMAN);
        SetGameModeSprite();
	}
	
	
	/// <summary>
	/// Enters newState at the INIT phase, or re-enters it if it is already current.
	/// </summary>
	private void ChangeState(int newState)
	{
		Debug.Log("ChangeState newState=" + newState);
		ChangeState(newState, STATE_ACTION_INIT);
	}
	
	/// <summary>
	/// When newState differs, it stores the old state in previousState and sets the phase to EXIT,
	/// so the next UpdateStateMachine runs the old state's exit branch first; when newState is
	/// already current, the phase is simply set to newAction, so ChangeState(sameState) restarts
	/// INIT with no EXIT.
	/// </summary>
	private void ChangeState(int newState, int newAction)
	{
		currentStateAction = newAction;
		if (newState != currentState)
		{
			previousState = currentState;
            currentStateAction = STATE_ACTION_EXIT;
		}
		
        currentState = newState;

        Debug.Log("state=" + currentState + ",action=" + currentStateAction + ",selectedPiece=" + selectedPiece + ",previousState=" + previousState);
    }

	private void ShowMenuBackground(bool visible)
	{
		GUIManager.instance.imageBackground.SetActive(visible);
		GUIManager.instance.imageLogoGame.SetActive(visible);
		GUIManager.instance.imageLogoCompany.SetActive(visible);
	}
	
	private void ShowMenuItems(bool visible)
	{
		GUIManager.instance.buttonPlay.SetActive(visible);
		GUIManager.instance.buttonGameMode.SetActive(visible);
		GUIManager.instance.buttonSettings.SetActive(visible);
		GUIManager.instance.buttonSound.SetActive(visible);
	}

    /// <summary>
    /// The sound button is shared with the main menu, so this also shows or hides it.
    /// </summary>
    private void ShowIGMItems(bool visible)
    {
        GUIManager.instance.buttonIGMResume.SetActive(visible);
        GUIManager.instance.buttonIGMRestart.SetActive(visible);
        GUIManager.instance.buttonIGMMenu.SetActive(visible);
        GUIManager.instance.buttonIGMSettings.SetActive(visible);
        GUIManager.instance.buttonSound.SetActive(visible);
    }

    /// <summary>
    /// Next shows only for a won mission and Retry only for a lost one; every call in this class
    /// passes isMission false.
    /// </summary>
    private void ShowRSItems(bool visible, bool isMission, bool isWinning) {
		GUIManager.instance.hudResultScreen.SetActive(visible);
		GUIManager.instance.buttonResultScreenMenu.SetActive(visible);
		GUIManager.instance.buttonResultScreenRestart.SetActive(visible);
		GUIManager.instance.buttonResultScreenNext.SetActive(visible && isMission && isWinning);
		GUIManager.instance.buttonResultScreenRetry.SetActive(visible && isMission && !isWinning);
	}
	
	private void ShowPlayerInformation(bool visible)
	{
		GUIManager.instance.textPlayerIndicator.SetActive(visible);
		GUIManager.instance.imagePlayerIndicator.SetActive(visible);
		GUIManager.instance.imagePlayerTextBackground.SetActive(visible);
	}
	
	private void ShowHints(bool visible)
	{
		GUIManager.instance.textInformation.SetActive(visible);
	}
	
	private void ShowSettingsItems(bool visible)
	{
		GUIManager.instance.buttonTips.SetActive(visible);
		GUIManager.instance.buttonReverseDrag.SetActive(visible);
		GUIManager.instance.buttonBoardRotation.SetActive(visible);
		GUIManager.instance.buttonSettingsBack.SetActive(visible);
		GUIManager.instance.sliderTouchSpeed.SetActive(visible);
	}
	
	/// <summary>
	/// Opening or closing the info panel also clears isTutorialNextButtonPressed.
	/// </summary>
	private void ShowInfoHUD(bool visible)
	{
		GUIManager.instance.hudInfo.SetActive(visible);
		isTutorialNextButtonPressed = false;
	}
	
	private void SetInfoHUDTexts(string header, string title, string body)
	{
		tutorialTextInfoHeader.text = header;
		tutorialTextInfoTitle.text = title;
		tutorialTextInfoBody.text = body;
	}

    #endregion

	/// <summary>
	/// Turns off the ad SDK's click confirmation pause; skipped when ads are off.
	/// </summary>
	private void SetupAds()
	{
		if(!EnableADS)
			return;

		Chartboost.setShouldPauseClickForConfirmation(false);
	}

	/// <summary>
	/// Shows an interstitial ad at the default location, unless ads are off.
	/// </summary>
	private void showInterstitial()
	{
		if(!EnableADS)
			return;

		Chartboost.showInterstitial(CBLocation.Default);
	}

	/// <summary>
	/// Collects every active Piece in the scene, splits the pieces by side and hands the lists to
	/// both AIs; it is called once, from initialization.
	/// </summary>
	private void SetupPieces() 
	{
		allPieces = FindObjectsOfType(typeof(Piece)) as Piece[];
		Debug.Log("Total Pieces = " + allPieces.Length);
		if (allPieces != null)
		{
			for (int i = 0; i < allPieces.Length; i++)
			{
				Piece piece = allPieces[i];
				if (piece.isPlayer1)
				{
					player1Pieces.Add(piece);
				}
				else
				{
					player2Pieces.Add(piece);
				}
			}
		}
		Debug.Log("Player 1 pieces = " + player1Pieces.Count);
		Debug.Log("Player 2 pieces = " + player2Pieces.Count);
		// The black AI plays player 2 (see initTurn), so each AI gets its own side's list first,
		// the opposing list second, a flag that is true only for white, and the follow camera.
		blackAI.GetComponent<AIManager>().initAI(player2Pieces, player1Pieces, false, cameraFollower);
		whiteAI.GetComponent<AIManager>().initAI(player1Pieces, player2Pieces, true, cameraFollower);
	}
	
	/// <summary>
	/// Acts only in INIT: it sets up ads and analytics, prepares the pieces and queues the next
	/// state. Its EXIT phase runs on the following frame and does nothing.
	/// </summary>
	private void UpdateStateInitialize()
	{
		if (currentStateAction == STATE_ACTION_INIT)
		{
			SetupAds();
			currentWinner = WINNER.NONE;
			Gender gender = Gender.Female;
			Analytics.SetUserGender(gender);
			int birthYear = 2014;
			Analytics.SetUserBirthYear(birthYear);

			CustomEventManager.Reset();
			CustomEventManager.EVENT_GAME_START.Add("time", Time.deltaTime);
			Analytics.CustomEvent(CustomEventManager.EVENT_NAME_GAME_START, CustomEventManager.EVENT_GAME_START);

			TrackingSendGameSetting("STARTUP");
			
			// Must run before anything that walks allPieces, such as the menu's
			// ResetAllPiecesVisibility.
			SetupPieces();
			SetPlayerInformation();
			// With a test piece set, the menu is skipped. Queuing the menu at EXIT first makes
			// previousState the menu, so the next frame runs the menu's exit branch (hiding menu
			// items and unpausing physics) before the piece view starts.
			if (testPiece != null)
			{
				Piece piece = testPiece.GetComponent<Piece>();
				SelectPiece(piece);
				ChangeState(STATE_MENU, STATE_ACTION_EXIT);
				ChangeState(STATE_PIECE);
			}
			else 
			{
			    Debug.Log("init!!!");
				ChangeState(STATE_MENU);
			}
			SoundManager.instance.PlayMusic(musicTitle, true);
			// Projects the pan-area corners into viewport space to measure how much of the screen
			// the pan area spans.
			Vector3 panMinLimitPos = cameraFollower.WorldToViewportPoint(new Vector3(0, 0, 0));
			Vector3 panMaxLimitPos = cameraFollower.WorldToViewportPoint(new Vector3(PANLIMITX, 0, PANLIMITZ));
			float panScreenLimitX = panMaxLimitPos.x - panMinLimitPos.x;
			float panScreenLimitZ = panMaxLimitPos.z - panMinLimitPos.z;
			// This runs once, at INIT, and not again on the EXIT frame. It rescales the pan limits
			// to the viewport span of the board area. For example, a span of 0.65 truncates to 6,
			// giving 20 / 6 * 3 = 10.
			if(panScreenLimitX > 0.3)
			{
				PANLIMITX = PANLIMITX/((int)(panScreenLimitX*10))*3;
			}
			// The Z span is a depth difference from the camera in world units; a span of 10 gives
			// 12 / 10 * 8 = 9.6.
			if(panScreenLimitZ > 8)
			{
				PANLIMITZ = PANLIMITZ / ((int)panScreenLimitZ) * 8;

			}
		}

	}
	
	/// <summary>
	/// Main menu: INIT shows the pause camera and menu and freezes time; UPDATE quits on the back
	/// key; EXIT hides the menu and unfreezes time.
	/// </summary>
	private void UpdateStateMenu()
	{
		if (currentStateAction == STATE_ACTION_INIT)
		{
			EnablePauseCamera(true);
			ShowMenuBackground(true);
			ShowMenuItems(true);
			ShowSettingsItems(false);
			ShowPlayerInformation(false);
			ResetAllPiecesVisibility();
			PausePhysics(true);
		}
		else if (currentStateAction == STATE_ACTION_UPDATE)
		{
			// BACK KEY
			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				ExitButtonPressed();
			}
		}
		else if (currentStateAction == STATE_ACTION_EXIT)
		{
            // During EXIT currentState already holds the state being entered, so the background
            // stays up when the menu leads to settings.
            if (currentState != STATE_SETTINGS)
            {
                ShowMenuBackground(false);
            }
            ShowMenuItems(false);
			PausePhysics(false);
		}
	}

	/// <summary>
	/// Switches to the top-down board view: a wide field of view, the piece camera pitched to 53
	/// degrees and aimed at the watch point, all pieces visible and tappable, and no piece
	/// selected.
	/// </summary>
	private void EnableBoardView()
	{
		EnableFollowCamera();

		Camera.main.fieldOfView = MAX_FIELD_OF_VIEW;
		cameraPiece.transform.localEulerAngles = new Vector3(53, 0, 0);
		followCameraScript.SetTarget(cameraBoardWatchPoint.transform, true, true);
		EnablePieceSelector(false, false);
		
		ResetAllPiecesVisibility();
		ResetPiecesLayer();
		GUIManager.instance.textInformation.SetActive(false);
		SetPlayerInformation();
		SelectPiece(null);
	}
	
	/// <summary>
	/// A time scale of 0 stops physics and makes Time.deltaTime zero, which also freezes the
	/// tutorial timer, session counters and WaitForSeconds delays.
	/// </summary>
	private void PausePhysics(bool pause)
	{
		Time.timeScale = pause ? 0 : 1;
	}
	
	/// <summary>
	/// Settings has no EXIT branch, so whatever state comes next decides what to hide; the back key
	/// returns to the main menu.
	/// </summary>
	private void UpdateStateSettings()
	{
        Debug.Log(">> settings");
        if (currentStateAction == STATE_ACTION_INIT)
		{
            Debug.Log("iniiiit!");
            ShowMenuItems(false);
            ShowMenuBackground(true);
            GUIManager.instance.imageLogoCompany.SetActive(false);
            ShowSettingsItems(true);
        }
		else if (currentStateAction == STATE_ACTION_UPDATE)
		{
			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				TriggerMenuButtonPressed();
			}
		}
    }

	/// <summary>
	/// Decides whether the side now moving is human or CPU from playMode (for example, HUMAN_CPU on
	/// player 2's turn gives CPU), ends the previous AI's turn, and starts the matching AI's turn.
	/// </summary>
	private void initTurn()
	{
		int previousAI = currentPlayer;
		
		if (isPlayer1Turn)
		{
			switch (playMode)
			{
				case PLAYMODE.HUMAN_CPU:
				case PLAYMODE.HUMAN_HUMAN:
					currentPlayer = IS_HUMAN;
					break;
				
				case PLAYMODE.CPU_CPU:
					currentPlayer = IS_CPU;
					break;
			}
		}
		else
		{
			switch (playMode)
			{
				case PLAYMODE.HUMAN_CPU:
				case PLAYMODE.CPU_CPU:
					currentPlayer = IS_CPU;
					break;
				
				case PLAYMODE.HUMAN_HUMAN:
					currentPlayer = IS_HUMAN;
					break;
			}
		}
		
		if (currentAIScript != null)
		{
			currentAIScript.AIEndTurn();
		}

		// White's AI plays player 1 and black's AI plays player 2.
		if (currentPlayer != IS_HUMAN)
		{
			if (isPlayer1Turn)
			{
				currentAIScript = whiteAI.GetComponent<AIManager>();
			}
			else
			{
				currentAIScript = blackAI.GetComponent<AIManager>();
			}

			currentAIScript.AIStartTurn();
		}
		else 
		{
			currentAIScript = null;
		}
	}
	
	/// <summary>
	/// The tutorial runs only against the CPU, on the human's turn, with startup tips on.
	/// </summary>
	private bool ShouldDisplayTutorial()
	{
		bool isHuman = currentPlayer == IS_HUMAN;
		bool isHumanVsCPU = playMode == PLAYMODE.HUMAN_CPU;
		return isStartupTips && isHuman && isHumanVsCPU;
	}
	
	/// <summary>
	/// Delays the queued tutorial step; updateTutorial shows it when the timer runs out. Calling
	/// this every frame keeps pushing the step back.
	/// </summary>
	private void SetupNextTutorial(float time)
	{
		currentTimerToNextTutorial = time;
	}
	
	/// <summary>
	/// Shows the queued step now, unless a timer is still running or tutorials don't apply.
	/// </summary>
	private void SetupNextTutorial()
	{
		if (currentTimerToNextTutorial > 0)
		{
			return;
		}
		if (ShouldDisplayTutorial()) 
		{
			Debug.Log("SetupNextTutorial(nextTutorialState=" + nextTutorialState);
			SetupTutorialState(nextTutorialState);
        }
    }
	
	/// <summary>
	/// Called every frame before the state handlers. Since it uses Time.deltaTime, the countdown
	/// stops while time is paused.
	/// </summary>
	private void updateTutorial()
	{
		if (currentTimerToNextTutorial > 0)
		{
			currentTimerToNextTutorial -= Time.deltaTime;
			if (currentTimerToNextTutorial <= 0)
			{
				SetupNextTutorial();
			}
		}
    }

	/// <summary>
	/// Applies one tutorial step's locks and hints and queues the step after it; the main chain
	/// runs welcome, tap, drag, swipe, congrats, clean-up, zoom, pan, reset, then none.
	/// </summary>
	private void SetupTutorialState(int state)
	{
		switch (state)
		{
			case TUTORIAL_STATE_NONE:
				isLockPieceSelection = false;
				isLockSwipeDownForBoard = false;
				isLockBoardCameraMovement = false;
				isLockCameraDrag = false;
				isLockCameraReset = false;
				isLockFlick = false;
				ShowTextInformation(null);
				nextTutorialState = TUTORIAL_STATE_NONE;
				break;

			// Welcome panel: every control except the panel's next button is locked until the
			// player moves on.
			case TUTORIAL_STATE_WELCOME:
				isLockBoardCameraMovement = true;
				isLockPieceSelection = true;
				isLockSwipeDownForBoard = true;
				isLockFlick = true;
				GUIManager.instance.buttonPause.SetActive(false);
				ShowPlayerInformation(false);
				ShowInfoHUD(true);
				SetInfoHUDTexts(TEXT_WELCOME_TO_FLICK_CHESS, TEXT_GAME_OBJECTIVE, string.Empty);
				nextTutorialState = TUTORIAL_STATE_TAP_TO_SELECT;
				break;
				
			// Shown on the next-button press; it highlights the tutorial piece with a blinking
			// light, and only that piece can be selected.
			case TUTORIAL_STATE_TAP_TO_SELECT:
				GUIManager.instance.buttonPause.SetActive(true);
				ShowPlayerInformation(true);
				ShowInfoHUD(false);
				ShowTextInformation(TEXT_TAP_TO_SELECT);
				HighlightPiece(tutorialTapToSelectPiece, true);
				nextTutorialState = TUTORIAL_STATE_DRAG_TO_AIM;
				break;
				
			case TUTORIAL_STATE_DRAG_TO_AIM:
				ShowTextInformation(TEXT_DRAG_TO_ROTATE_CAMERA);
				nextTutorialState = TUTORIAL_STATE_SWIPE_TO_FLICK;
				break;
				
			// Unlocks flicking and sets up an automatic demonstration swipe from the selected
			// piece's screen position; selectedPiece must be set, as it is in the piece view.
			case TUTORIAL_STATE_SWIPE_TO_FLICK:
				isLockFlick = false;
				ShowTextInformation(TEXT_SWIPE_TO_FLICK);
				Vector3 selectedPieceScreenPos = Camera.main.WorldToScreenPoint(selectedPiece.gameObject.transform.position);
				Vector3 endScreenPos = AIManager.GetRandomSwipeEndPosition(selectedPieceScreenPos, false);
                initAutoSwipe(selectedPieceScreenPos, endScreenPos, SWIPE_MODE_LINE, LIMIT_FLICK_TIME);
				nextTutorialState = TUTORIAL_STATE_FLICK_CONGRATS;
				break;
				
			// Shown from EndOfTurn after the first flick settles, in place of a turn change.
			case TUTORIAL_STATE_FLICK_CONGRATS:
				GUIManager.instance.buttonPause.SetActive(false);
				ShowPlayerInformation(false);
				//
				SetInfoHUDTexts(TEXT_YOUR_FIRST_FLICK, TEXT_YOUR_FIRST_FLICK_CONGRATULATIONS, TEXT_FLICK_STRENGTH);
				ShowInfoHUD(true);
				nextTutorialState = TUTORIAL_STATE_FLICK_CONGRATS_CLEAN_UP;
				break;
				
			// currentTutorialState still holds the congrats step here, so the first EndOfTurn
			// passes the turn; it then sets endOfTurnCalled, so the second call returns at once.
			case TUTORIAL_STATE_FLICK_CONGRATS_CLEAN_UP:
                endOfTurnCalled = false;
                EndOfTurn();
				ShowInfoHUD(false);
                EndOfTurn();
                nextTutorialState = TUTORIAL_STATE_BOARD_ZOOM;
				break;
				
			// From here the board-camera steps unlock controls one at a time: zoom first with
			// dragging locked, then panning, then the double-tap reset.
			case TUTORIAL_STATE_BOARD_ZOOM:
				isLockBoardCameraMovement = false;
				isLockCameraDrag = true;
				isLockCameraReset = false;
				isLockPieceSelection = false;
				ShowTextInformation(TEXT_CAMERA_ZOOM);
				nextTutorialState = TUTORIAL_STATE_BOARD_PAN;
				break;
				
			case TUTORIAL_STATE_BOARD_PAN:
				isLockCameraDrag = false;
				isLockCameraReset = false;
				ShowTextInformation(TEXT_CAMERA_DRAG);
				nextTutorialState = TUTORIAL_STATE_BOARD_RESET;
				break;
				
			case TUTORIAL_STATE_BOARD_RESET:
				ShowTextInformation(TEXT_CAMERA_RESET);
				nextTutorialState = TUTORIAL_STATE_NONE;
				break;
				
			// No step in this switch queues this one; it leads to the explosion step and then to
			// none.
			case TUTORIAL_STATE_SWIPE_DOWN_FOR_BOARD:
				ShowTextInformation(TEXT_SWIPE_DOWN_FOR_BOARD);
				nextTutorialState = TUTORIAL_STATE_EXPLOSION;
				break;

			case TUTORIAL_STATE_EXPLOSION:
                nextTutorialState = TUTORIAL_STATE_NONE;
				break;
		}
		
		// Records the step being left before currentTutorialState moves to the new step.
		if (currentTutorialState > maximumTutorialShown)
		{
			maximumTutorialShown = currentTutorialState;
		}
		currentTutorialState = state;
	}
	
	/// <summary>
	/// Board overview: on a human turn, a tap on one of the mover's pieces zooms into the piece
	/// view; on a CPU turn, the AI's choice is taken once the camera settles and the AI has
	/// finished thinking.
	/// </summary>
	private void UpdateStateBoard()
	{
		// Accumulates scaled time on every phase, for the match summary.
		playBoardSession += Time.deltaTime;
		if (currentStateAction == STATE_ACTION_INIT)
		{
            ShowMenuItems(false);
			ShowSettingsItems(false);
			ShowPlayerInformation(true);
			GUIManager.instance.buttonPause.SetActive(true);
            SetupPlayerSprites();
			// Board INIT is where the welcome step and the later board-camera steps get shown.
			SetupNextTutorial();
		}
		else if (currentStateAction == STATE_ACTION_UPDATE)
		{
			// IN-GAME MENU / GO BACK
			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				TriggerIGMButtonPressed();
			}
	
			if (currentPlayer == IS_HUMAN) 
			{
				// A frame that pans, zooms or resets counts as camera control, so its release is
				// not also taken as a tap on a piece.
				bool swipeControlsActive = UpdateBoardSwipeControls();
				if (!swipeControlsActive)
				{
					Piece pieceReleased = GetPieceReleased();
					if (CanSelectPiece(pieceReleased))
					{
						// Enters the close piece view: narrower field of view, a low pitch, and
						// the follow rig turned to the mover's side.
						Camera.main.fieldOfView = MIN_FIELD_OF_VIEW;
						cameraPiece.transform.localEulerAngles = new Vector3(CAMERA_PIECE_ROTATION_X, 0, cameraPiece.transform.localEulerAngles.z);
						followCameraScript.enabled = true;
						followCameraScript.ResetRotation(!isPlayer1Turn);
						SelectPiece(pieceReleased);
						ChangeState(STATE_PIECE);
					}
				}
			}
			else
			{
				// Waits until the follow camera has stopped moving and turning toward its target
				// before using the AI's selection.
				if (!followCameraScript.isStillFollowTargetPosition() && !followCameraScript.isStillFollowTargetRotation((!isPlayer1Turn)) && currentAIScript.isThinkingDone()) 
				{
					Camera.main.fieldOfView = MIN_FIELD_OF_VIEW;
					cameraPiece.transform.localEulerAngles = new Vector3(CAMERA_PIECE_ROTATION_X, 0, cameraPiece.transform.localEulerAngles.z);
					followCameraScript.enabled = true;
					followCameraScript.ResetRotation(!isPlayer1Turn);
                    SelectPiece(currentAIScript.getSelectedPiece());
                    ChangeState(STATE_PIECE);
					// Called after SelectPiece and ChangeState, so the AI acts once the piece view
					// is queued.
					currentAIScript.doSelectPiece();
				}
			}
			
			// Checked every UPDATE frame; either may queue a new state during this frame.
			UpdateEndOfTurn();
			UpdateEndOfGame();
        }
		else if (currentStateAction == STATE_ACTION_EXIT) 
		{
			GUIManager.instance.textInformation.SetActive(false);
		}
	}
	
	/// <summary>
	/// Steps a small press, drag and release cycle from mouse button events: a press starts
	/// PRESSED, a second press moves to DRAG, a release moves to RELEASE, and the next frame
	/// returns to NONE.
	/// </summary>
	private void UpdateInputSync()
	{
		bool pressed = false;
		bool release = false;		
		
		pressed = Input.GetMouseButtonDown(0);
		release = Input.GetMouseButtonUp(0);

		if (inputStateSync == SYNC_NONE) 
		{
			if (pressed) 
			{
				inputStateSync = SYNC_PRESSED;
			}
		}
		else if (inputStateSync == SYNC_PRESSED) 
		{
			if (pressed) 
			{
				inputStateSync = SYNC_DRAG;
			}
			else if (release) 
			{
				inputStateSync = SYNC_RELEASE;
			}
		}
		else if (inputStateSync == SYNC_DRAG) 
		{
			if (release) 
			{
				inputStateSync = SYNC_RELEASE;
			}
		}
		else if (inputStateSync == SYNC_RELEASE)
		{
			inputStateSync = SYNC_NONE;
		}

		Debug.Log("input sync " + inputStateSync +  " " + pressed + " " + release);
	}
	
	/// <summary>
	/// Adds the point one unit along the camera ray through the screen position, so the path stays
	/// just in front of the camera.
	/// </summary>
	private void AddScreenPointToLineRenderer(Vector3 point) {
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(point.x, point.y, 0));
		Vector3 worldPoint = ray.origin + ray.direction;
		swipePathPoints.Add(worldPoint);
	}
	
	/// <summary>
	/// Copies every collected point into the LineRenderer; with no points it leaves the previous
	/// line unchanged.
	/// </summary>
	private void UpdateSwipePathLineRenderer() {
		if (swipePathPoints.Count > 0 ) {
			swipePathLineRenderer.SetVertexCount(swipePathPoints.Count);
			for (int i = 0; i < swipePathPoints.Count; i++) {
				swipePathLineRenderer.SetPosition(i, swipePathPoints[i]);
			}
		}
	}
	
	/// <summary>
	/// Piece view: INIT resets swipe state and shows the follow camera; UPDATE handles human swipes
	/// or steps the AI's substates, then checks for end of turn and game and redraws the aim line.
	/// </summary>
	private void UpdateStatePiece()
	{
		playActionSession += Time.deltaTime;
		if (currentStateAction == STATE_ACTION_INIT)
		{
			GUIManager.instance.buttonPause.SetActive(true);
			ShowPlayerInformation(true);

			// Board-to-piece transitions show the queued tutorial step, such as drag-to-aim.
			SetupNextTutorial();

			// Clears the swipe extent from any earlier turn, so it can't count as a fresh swipe.
			currentFlickTime = 0;
			deltaX = 0;
			deltaY = 0;
			draggingSelectedPiece = false;

			currentSubState = SUBSTATE_FLICK_TRANSITION;
			EnableFollowCamera();
			if (!isGameStarted)
			{
				isGameStarted = true;
			}
		}
		else if (currentStateAction == STATE_ACTION_UPDATE)
		{
			// IN-GAME MENU / GO BACK
			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				TriggerIGMButtonPressed();
			}
			
			// TEST EXPLOSION
			if (Input.GetKeyDown(KeyCode.Space))
			{
                selectedPiece.TriggerExplosion(); 
			}
			
			// Pieces between camera and target are only hidden until the flick; FlickPiece then
			// restores them all.
			if (!flicked) {
				HidePiecesThatBother();
			}
			
			// Recomputed before input is read, so swipe handling uses the current camera heading.
			UpdateFlickDirectionVectorBasedOnCamera();
			
			if (currentPlayer == IS_HUMAN)
			{
				bool swipeControlsActive = UpdatePieceSwipeControls();
				
				if (!swipeControlsActive)
				{
					Piece pieceReleased = GetPieceReleased();
					if (CanSelectPiece(pieceReleased))
					{
						SelectPiece(pieceReleased);
					}
				} 
				
				// The path is redrawn only while a flick is still possible.
				if (CanFlickPiece(selectedPiece)) {
					UpdateSwipePathLineRenderer();
				}
			}
			else  
			{
				// First AI step: wait for the camera to reach the piece, then aim if the piece is
				// usable, or pick it up if not.
				if (currentSubState == SUBSTATE_FLICK_TRANSITION)
				{
					if (!followCameraScript.isStillFollowTargetPosition()) {
						if (selectedPiece.isUsable) {
							currentSubState = SUBSTATE_FLICK_ROTATING;
						} else {
							currentSubState = SUBSTATE_FLICK_PICKUP;
							PickupSelectedPiece();
						}
					}
				}
				else if (currentSubState == SUBSTATE_FLICK_ROTATING)
				{
					// Both vectors are flat and unit length, so their dot product is the cosine of
					// the aim error; 0.9 accepts about 25.8 degrees.
					Piece target = currentAIScript.getTargetPiece();
					Vector3 targetDirection = target.transform.position - selectedPiece.transform.position;
					targetDirection.y = 0f;
					targetDirection.Normalize();
					
					Vector3 flickVector = new Vector3(flickDirection.x, 0, flickDirection.z);
					
					float dotFlickTarget = Vector3.Dot(targetDirection, flickVector);
					
					float ROTATION_SPEED =  0.5f;
					if (dotFlickTarget > 0.99)
					{
						ROTATION_SPEED = 0.2f;
					}
					
					if (dotFlickTarget > 0.9)
					{
						
						if (selectedPiece.isUsable)
						{
							if (!currentAIScript.isSwipeState())
							{
								// The flag is true only for player 2 with board rotation off, when
								// the screen is flipped.
								currentAIScript.doSwipe(!isPlayer1Turn && !isBoardRotation);
							}
							// Only when the AI reports its swipe ready is the swipe replayed, with
							// the AI's start, end and speed.
							if (currentAIScript.isSwipeReady())
							{
								initAutoSwipe(currentAIScript.getSwipeStart(), currentAIScript.getSwipeEnd(), SWIPE_MODE_LINE, currentAIScript.getSwipeSpeed());
								currentSubState = SUBSTATE_FLICK_SWIPING;
								SoundManager.instance.PlaySfx(sfxSwipe);
							}
						}
						else
						{
							currentSubState = SUBSTATE_FLICK_PICKUP;
							PickupSelectedPiece();
						}
						
					} 
					else
					{
						
						// Picks the turn direction. The far-side player's camera is mirrored, so
						// the sign starts inverted, and it is flipped back when the target lies
						// toward negative X. Player 1 turns left when the target lies to the left
						// of the aim, wherever the two point.
						bool inv = !isPlayer1Turn;
						if (inv)
						{
							if (targetDirection.x < 0.1f)
							{
								inv = false;
							}
						}
						else
						{
							if (Vector3.Cross(flickVector, targetDirection).y < 0)
							{
								inv = true;	
							}
						}
						
						// Turns the follow camera, and with it flickDirection, a fixed step toward
						// the target each frame until the aim error is within the threshold.
						followCameraScript.HandleRotationMovement(inv ? -ROTATION_SPEED : ROTATION_SPEED, 0);
					}
				}
				else if (currentSubState == SUBSTATE_FLICK_SWIPING)
				{
					// updateAutoSwipe returns true once, on the frame the replayed swipe ends; the
					// flick uses the AI's push height.
					if (updateAutoSwipe())
					{
						EnablePieceSelector(false, true);
						if (CanFlickPiece(selectedPiece))
						{
							FlickPiece(selectedPiece, currentAIScript.getPiecePoint());
						}
					}
					
					if (CanFlickPiece(selectedPiece))
					{
						UpdateSwipePathLineRenderer();
					}
				}
			}
			
			UpdateEndOfTurn();
			UpdateEndOfGame();
			UpdatePieceDirectionMark();
			DebugSelectedPieceFlickDirection();
			DebugSelectedPieceHeight();
		}
		else if (currentStateAction == STATE_ACTION_EXIT)
		{
			GUIManager.instance.buttonPause.SetActive(false);
			GUIManager.instance.buttonPickup.SetActive(false);
			swipePath.SetActive(false);
			GUIManager.instance.textInformation.SetActive(false);
		}
	}
	
	/// <summary>
	/// Handles the board camera for human turns: double-tap reset, scroll zoom and drag pan. It
	/// returns true when the frame counts as camera control, so the caller doesn't take it as a tap
	/// on a piece.
	/// </summary>
	private bool UpdateBoardSwipeControls()
	{
		if (isLockBoardCameraMovement)
		{
			return false;
		}

		bool controlActive = false;
		float zoom = 0;
		Vector3 offset = Vector3.zero;
		
		// PROPERTIES
		bool reset = false;
		bool zoomed = false;
		
		controlActive = Input.GetMouseButton(0);
		
		// RESET CONDITIONS
		if (Input.GetMouseButtonDown(0)) 
		{
			// For example, presses at 2.00 s and 2.25 s are 0.25 s apart, under 0.3 s, so the
			// second press resets the view.
			if ((Time.time - lastClickTime) < TIME_DOUBLE_CLICK_THRESHOLD)
			{
				reset = true;
			}
			lastClickTime = Time.time;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			significantMovement = false;
		}

		zoom = Input.mouseScrollDelta.y;
		Ray rayForDirection = Camera.main.ScreenPointToRay(Input.mousePosition);
		offset = rayForDirection.direction;
       
        // The scroll is halved. In the board-zoom tutorial, the frame where scrolling stops moves
        // the tutorial on after half a second.
        zoom *= 0.5f;
		////// RESISTANCE ////////
		if (zoom == 0 && zoomLastValue != 0)
		{
			if (currentTutorialState == TUTORIAL_STATE_BOARD_ZOOM)
			{
				SetupNextTutorial(0.5f);
			}
			zoomLastValue = 0;
		}

		// The reset returns the camera root to the rig origin and the board pitch and field of
		// view, and skips zoom and pan this frame.
		if (!isLockCameraReset && reset)
		{
			if (currentTutorialState == TUTORIAL_STATE_BOARD_RESET)
			{
				SetupNextTutorial();
			}
			cameraPieceRoot.transform.localPosition = Vector3.zero;
			cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
			Camera.main.fieldOfView = MAX_FIELD_OF_VIEW;
			cameraPiece.transform.localEulerAngles = new Vector3(53, 0, 0);

            return true;
		}

        // The field of view follows the piece camera's height, linearly from 4 to 13 onto 60 to
        // 90; for example, height 8.5 gives 30 * 4.5 / 9 + 60 = 75.
        if (zoom != 0) {
            currentZOOMValue = cameraPiece.transform.position.y;
            float fov = 30.0f * ((currentZOOMValue - MIN_ZOOM_VALUE) / (MAX_ZOOM_VALUE - MIN_ZOOM_VALUE));
            fov = Mathf.Clamp(fov + MIN_FIELD_OF_VIEW, MIN_FIELD_OF_VIEW, MAX_FIELD_OF_VIEW);
            Camera.main.fieldOfView = fov;
            
			zoomed = true;
			zoomLastValue = zoom;

			// Clearing the follow target stops the rig pulling the camera back while the player
			// zooms.
			followCameraScript.SetTarget(null);
			offset *= zoom;
			// Moves along the ray under the pointer only while the new height stays within the
			// zoom range; outside it the step is dropped.
			if ((currentZOOMValue + offset.y) >= MIN_ZOOM_VALUE && (currentZOOMValue + offset.y) <= MAX_ZOOM_VALUE)
			{
                cameraPieceRoot.transform.Translate(offset * touchSpeed);
			}
			
		}
		else if (controlActive)
		{
			// Drag panning moves the camera root along its own axes; it starts only after a
			// clearly visible drag, so a plain tap still selects pieces.
			float xMov = Input.GetAxis("Mouse X");
			float zMov = Input.GetAxis("Mouse Y");
			
			// INVERTED PLAYER MOVEMENT
			if (!isInvertedCamera) 
			{
				xMov *= -1f;
			} 
			
			if (!significantMovement)
			{
                significantMovement = Mathf.Abs(xMov) > SIGNIFICANT_MOVEMENT_MINIMUM_VALUE
                    || Mathf.Abs(zMov) > SIGNIFICANT_MOVEMENT_MINIMUM_VALUE;
            }
			
			if (!isLockCameraDrag && significantMovement)
			{
				// Called on every panning frame, so the next tutorial step appears half a second
				// after the drag stops.
				if (currentTutorialState == TUTORIAL_STATE_BOARD_PAN)
				{
					SetupNextTutorial(0.5f);
				}
				
				followCameraScript.SetTarget(null);
				
				float xPos = cameraPieceRoot.transform.position.x;
				float zPos = cameraPieceRoot.transform.position.z;
                
				// ROTATE TO MATCH THE PLAYER
				int factor = (isPlayer1Turn || !isBoardRotation) ? 1 : -1;
				xMov *= factor;
				zMov *= factor;

                // Tests the absolute position the step would reach against the limit; for example,
                // with limit 20, x 19.9 plus a step of 0.25 gives 20.15, so the root is pinned at
                // 19.9 on the side the drag heads.
                xPos += xMov * touchSpeed;
				xPos = Mathf.Abs(xPos);
				zPos += (-1f * zMov * touchSpeed);
				zPos = Mathf.Abs(zPos);

				float edgePosition = 1f;
				if (xPos < PANLIMITX)
				{
					cameraPieceRoot.transform.Translate(cameraPieceRoot.transform.right * xMov * touchSpeed);
				}
				else
				{
					edgePosition = (xMov < 0) ? -1 : 1;
					edgePosition *= PANLIMITX - 0.1f;
					Vector3 v = cameraPieceRoot.transform.position;
					v.x = edgePosition;
					cameraPieceRoot.transform.position = v;
				}
				if (zPos < PANLIMITZ)
				{
					cameraPieceRoot.transform.Translate(-cameraPieceRoot.transform.forward * zMov * touchSpeed);
                }
				else
				{
					edgePosition = (zMov < 0) ? 1 : -1;
					edgePosition *= PANLIMITZ - 0.1f;
					Vector3 v = cameraPieceRoot.transform.position;
					v.z = edgePosition;
					cameraPieceRoot.transform.position = v;
				
				}
			}
		}
		
		// A frame counts as camera control once the drag is large enough or scrolling happened;
		// taps below that threshold return false.
		return significantMovement || zoomed;
	}
	
	
/// <summary>
/// Starts an automatic swipe in screen space from startPoint toward endPoint, resetting the swipe
/// timer and the drawn path; updateAutoSwipe then advances it each frame.
/// </summary>
private void initAutoSwipe(Vector3 startPoint, Vector3 endPoint, int type, float duration) {

	currentFlickTime = 0;

	pointerStart = startPoint;
	swipeAutoDuration = duration;
	swipePath.SetActive(true);
	swipePathPoints = new List<Vector3>();
	AddScreenPointToLineRenderer(startPoint);
		
	targetPointer = endPoint;
			
	pointerStart = startPoint;
	currentPointer = startPoint;

	swipeLineMode = type;
}
	
	
	/// <summary>
	/// Moves the automatic pointer one step per call and returns true on the frame it finishes,
	/// after computing swipeDelta from world hits as a human release would.
	/// </summary>
	private bool updateAutoSwipe()
	{
		currentFlickTime += Time.deltaTime;
		bool inv = !isPlayer1Turn && !isBoardRotation;
		if (swipeLineMode == SWIPE_MODE_LINE)
		{
			Vector3 pointerDelta = currentPointer - targetPointer;
    
			
			// Finishes when the pointer is within 50 pixels of the target or the swipe has run
			// longer than LIMIT_FLICK_TIME. The test comes before the step, so the last step is
			// checked on the next call.
			if (pointerDelta.magnitude < 50 || (currentFlickTime > LIMIT_FLICK_TIME)) {
				currentFlickTime = 0;
				deltaX = (currentPointer.x - pointerStart.x) / Screen.width;
				deltaY = (currentPointer.y - pointerStart.y) / Screen.height;

				Vector3 worldStart = GetWorldPointFromSwipeScreenCoordinates(pointerStart);
				UpdateLastValidPointerInWorldForSwipe(currentPointer);
				Vector3 worldEnd = lastValidPointInWorldForSwipe;

				swipeDelta = worldEnd - worldStart;
				Debug.Log("end " + worldEnd +" start " + worldStart + " delta " + swipeDelta + " inv " + inv);
				swipeLineMode = SWIPE_MODE_NONE;
				return true;
			}
			
				// Constant speed: for example, 400 pixels over 0.5 s is 800 px/s, about 17.8 px
				// per frame at 45 fps, so it finishes within 50 px after about 20 frames, roughly
				// 0.44 s.
				pointerDelta = targetPointer - pointerStart;
				pointerDelta = (pointerDelta / swipeAutoDuration) * Time.deltaTime;
				currentPointer += pointerDelta;
			  AddScreenPointToLineRenderer(currentPointer);
				UpdateLastValidPointerInWorldForSwipe(currentPointer);
		}
		
		return false;
	}
	
	/// <summary>
	/// Handles human input in the piece view. A press on the selected piece starts a swipe; a
	/// sideways drag elsewhere turns the camera. On release, an upward swipe flicks and a downward
	/// one returns to the board. It returns true when the last swipe's extent is significant and
	/// the pointer is active this frame.
	/// </summary>
	private bool UpdatePieceSwipeControls()
	{
		// With board rotation off, player 2 sees a flipped screen, so rotation and swipe direction
		// are inverted.
		bool inv = !isPlayer1Turn && !isBoardRotation;
		bool pressed = false;
		
		// PRESSED
		pressed = Input.GetMouseButtonDown(0);
		if (pressed)
		{
			// SAVE IT
			pointerStart = Input.mousePosition;
		}
		
		// CHECK IF FLICK CONDITIONS
		if (!isLockFlick && pressed) {
			
			SoundManager.instance.PlaySfx(sfxSwipe);
			currentFlickTime = 0;

			// Only a press that lands on the selected piece can become a flick.
			Piece currentPiece = GetPieceOnMousePosition();
			draggingSelectedPiece = (currentPiece == selectedPiece);
			
			swipePath.SetActive(true);
			swipePathPoints = new List<Vector3>();
			AddScreenPointToLineRenderer(pointerStart);
		}
		
		bool dragging = false;
		dragging = Input.GetMouseButton(0);
		if (dragging)
		{
			currentPointer = Input.mousePosition;
			if (draggingSelectedPiece) {
				currentFlickTime += Time.deltaTime;
				
				UpdateLastValidPointerInWorldForSwipe(currentPointer);
				AddScreenPointToLineRenderer(currentPointer);
			} else {
				// Camera turning starts only when the vertical drift is under 2% of screen height
				// and not zero; on a 1000 px screen that is under 20 px. Once started, it
				// continues until release.
				float verticalDragRatio = Mathf.Abs((currentPointer.y - pointerStart.y) / Screen.height);
				if (movingCamera || ((verticalDragRatio < 0.02) && verticalDragRatio != 0)) {
					float axis = Input.GetAxis("Mouse X");
					
					// INVERTED PLAYER MOVEMENT
					if (!isInvertedCamera) 
					{
						axis *= -1f;
					}
					followCameraScript.HandleRotationMovement(inv ? -axis : axis, 0);
					movingCamera = true;
				}
			}
		}
		
		bool released = false;
		released = Input.GetMouseButtonUp(0);
		if (released)
		{
			currentPointer = Input.mousePosition;
		}
		
		// A swipe held past LIMIT_FLICK_TIME is handled as released, even while the button is
		// down.
		bool flickOverTime = currentFlickTime > LIMIT_FLICK_TIME;
		released = flickOverTime ? true : released;
		if (released) {
			UpdateLastValidPointerInWorldForSwipe(currentPointer);
		    // Extent as a fraction of the screen; this is what decides between flick and board,
		    // while swipeDelta in world space sets the push.
		    deltaX = (currentPointer.x - pointerStart.x) / Screen.width;
		    deltaY = (currentPointer.y - pointerStart.y) / Screen.height;

			Vector3 worldStart = GetWorldPointFromSwipeScreenCoordinates(pointerStart);
			Vector3 worldEnd = lastValidPointInWorldForSwipe;
		
			swipeDelta = worldEnd - worldStart;
		    if (inv) {
			   deltaX *= -1;
		    	deltaY *= -1;
		    }
			
		    // Any upward movement flicks, but only if the press began on the selected piece and a
		    // flick is still allowed.
		    if (deltaY > 0) {
		    	if (draggingSelectedPiece) {
		    		draggingSelectedPiece = false;
		    		
		    		AddScreenPointToLineRenderer(currentPointer);
		    		EnablePieceSelector(false, true);
		    		
		    		if (CanFlickPiece(selectedPiece)) {
                        FlickPiece(selectedPiece);
                        UpdateTutorialMessages();
                    }
		    	}
		    	
		    } else if (deltaY < -0.1) {
		    	// A downward swipe over 10% of screen height returns to the board, for example 150
		    	// px on a 1000 px screen, unless the drag was turning the camera or the tutorial
		    	// locks it.
		    	if (!movingCamera) {
                    pointerStart = currentPointer;
                    if (!isLockSwipeDownForBoard)
                    {
                        GotoBoardMode();
                    }
                }
		    }
			
            // Finishing a camera-turning drag during the drag-to-aim step moves the tutorial on.
            if (movingCamera && currentTutorialState == TUTORIAL_STATE_DRAG_TO_AIM) {
                SetupNextTutorial();
            }
		    movingCamera = false;
		}
		
		// Both axes must exceed 1% of the screen for the swipe to count.
		bool isValid = Mathf.Abs(deltaX) > 0.01 && Mathf.Abs(deltaY) > 0.01;
		
		
		
		return isValid && (pressed || dragging || released);
	}
	
	/// <summary>
	/// A zero vector from the raycast means a miss, so the previous hit is kept.
	/// </summary>
	private void UpdateLastValidPointerInWorldForSwipe(Vector3 pointer)
	{
		Vector3 pointerWorldPosition = GetWorldPointFromSwipeScreenCoordinates(pointer);
		if (pointerWorldPosition != Vector3.zero) {
			lastValidPointInWorldForSwipe = pointerWorldPosition;
		}
	}

	/// <summary>
	/// Casts up to 100 units against the swipe layers only, and returns Vector3.zero when nothing
	/// is hit.
	/// </summary>
	private Vector3 GetWorldPointFromSwipeScreenCoordinates (Vector2 swipeScreenCoordinates)
	{
		Vector3 swipeInWorldCoordinates = Vector3.zero;
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(swipeScreenCoordinates.x,swipeScreenCoordinates.y, 0));
		RaycastHit rayResult = new RaycastHit();
		bool hitSwipeSurface = Physics.Raycast (ray, out rayResult, 100f,swipeScreenToWorldCalculationLayer);
		if (hitSwipeSurface) {
			swipeInWorldCoordinates = rayResult.point;
		} 
		return swipeInWorldCoordinates;
	}
	
	/// <summary>
	/// Hides the hint and marks the swipe and tap tips as seen for the side that just flicked.
	/// </summary>
	private void UpdateTutorialMessages() {
		GUIManager.instance.textInformation.SetActive(false);
		
		if (isPlayer1Turn && showTutorialSwipeToFlickPlayer1) {
			showTutorialSwipeToFlickPlayer1 = false;
		} 
		
		if (!isPlayer1Turn && showTutorialSwipeToFlickPlayer2) {
			showTutorialSwipeToFlickPlayer2 = false;
		}
		
		if (isPlayer1Turn && showTutorialTapToSelectPlayer1) {
			showTutorialTapToSelectPlayer1 = false;
		}
		
		if (!isPlayer1Turn && showTutorialTapToSelectPlayer2) {
			showTutorialTapToSelectPlayer2 = false;
		}
	}
	
	/// <summary>
	/// Result screen: INIT fixes the match duration, undoes the player-2 screen flip, sets the
	/// winner text, sprite and music, stops pieces catching taps, and sends match analytics; EXIT
	/// hides the result items.
	/// </summary>
	private void UpdateStateResultScreen()
	{
        if (currentStateAction == STATE_ACTION_INIT)
		{
			// playSession held the match start time, so this turns it into the match length.
			playSession = Time.time - playSession;
			
			// This is the same 180-degree HUD turn that RotatePieceCamera applies for player 2,
			// undone here.
			if (!isBoardRotation && !isPlayer1Turn) {
				RectTransform rotateBoard = GUIManager.instance.hudGameplay.GetComponent<RectTransform>();
				rotateBoard.Rotate(Vector3.forward, 180);
			}
			
			bool playerWins = (currentWinner == WINNER.WHITE);
			TrackingMatchSummary();
			if (playMode == PLAYMODE.HUMAN_CPU)
			{
				textResultScreenTitle.text = (isPlayer1Winner ? TEXT_TURN_WHITE : TEXT_CPU) + TEXT_END;
			}
			else if (playMode == PLAYMODE.CPU_CPU)
			{
				textResultScreenTitle.text = "CPU wins!";
			}
			else
			{
				textResultScreenTitle.text = (isPlayer1Winner ? TEXT_TURN_WHITE : TEXT_TURN_BLACK) + TEXT_END;
			}
			imageResultScreenPlayer.sprite = isPlayer1Winner ? spritePlayer1 : spritePlayer2;

			// By C# precedence this reads (player 1 won against the CPU) or (the mode is
			// HUMAN_HUMAN), so human-versus-human games always get the win music.
			if (isPlayer1Winner&&playMode == PLAYMODE.HUMAN_CPU||playMode == PLAYMODE.HUMAN_HUMAN) {
				SoundManager.instance.PlayMusic (music_win, true);
			} else {
				SoundManager.instance.PlayMusic (music_lose, true);
			}

			
			// Moves every enabled piece to Ignore Raycast, so taps on the result screen no longer
			// hit pieces.
			SetPiecesLayer(LayerMask.NameToLayer(LAYER_IGNORE_RAYCAST), null);
			ShowPlayerInformation(false);
			GUIManager.instance.textPlayerIndicator.SetActive(false);
			GUIManager.instance.buttonPause.SetActive(false);
			ShowRSItems (true, false, false);

			EnablePieceSelector(false, false);
			CustomEventManager.EVENT_KING_DEATH.Add("player", isPlayer1Turn);
			CustomEventManager.EVENT_KING_DEATH.Add("selectedPiece", selectedPiece);
			Analytics.CustomEvent(CustomEventManager.EVENT_NAME_KING_DEATH, CustomEventManager.EVENT_KING_DEATH);
		}
		else if (currentStateAction == STATE_ACTION_EXIT) 
		{
			ShowRSItems(false, false, false);
		}
	}
	
	/// <summary>
	/// A Rigidbody that is awake counts as moving; a null piece or one without a Rigidbody counts
	/// as still.
	/// </summary>
	private bool IsPieceMoving(Piece piece) {
		bool moving = false;
		if (piece != null) {
			Rigidbody rBody = piece.gameObject.GetComponent<Rigidbody>();
			if (rBody != null) {
				moving = !rBody.IsSleeping();
			}
		}
		return moving;
	}
	
	/// <summary>
	/// Runs each board and piece frame over every enabled piece. Pieces below the board are
	/// disabled, and the turn ends when the played piece falls off or comes to rest after a flick;
	/// resting pieces also refresh their usability.
	/// </summary>
	private void UpdateEndOfTurn()
	{
		bool endOfTurn = false;
		bool end = false;
		bool piecePlayer1 = false;
		foreach (Piece piece in allPieces) {
			if (piece.isPieceEnabled())
			{
				
				// 1 - CHECK CONDITION TO TURN INVISIBLE
				if (piece.gameObject.transform.position.y < boardOffsetYTolerance)
				{
					piecePlayer1 = piece.isPlayer1;
					// The turn also ends when the piece that was played falls off, not only when
					// it comes to rest, even if it falls before it is flicked.
					endOfTurn = (piece == selectedPiece) ? true : endOfTurn;
					// Clears the guard only when the selected piece falls, so EndOfTurn runs even
					// if it already ran this turn.
					endOfTurnCalled = endOfTurnCalled && piece != selectedPiece;
					piece.DisablePiece();

					//play sound
                    SoundManager.instance.PlaySfx(sfxCosmosSuck);
                    
					if (end)
					{
						currentWinner = piecePlayer1 ? WINNER.BLACK : WINNER.WHITE;
					}
				}
				
				// 2 - RESTORE MATERIAL IF NOT MOVING FOR THE SELECTED PIECE
				if (!IsPieceMoving(piece))
				{
					if (flicked && piece == selectedPiece) {
						endOfTurn = true;
					}

					// A piece at rest stays usable only while it isn't touching the floor.
					piece.isUsable = !piece.isTouchingFloor;
					piece.UpdateUsabilityMaterial();
				}
			}
		}
		
		if (endOfTurn)
		{
			EndOfTurn();
		}
	}
	
	/// <summary>
	/// Ends the game once a side has no usable piece left; it is called right after UpdateEndOfTurn
	/// in the board and piece views.
	/// </summary>
	private void UpdateEndOfGame()
	{
		bool player1HasUsablePiece = false;
		// The empty body is deliberate. The flag is recomputed after each index and the loop stops
		// at the first usable piece. An empty list leaves it false.
		for (int i = 0; !player1HasUsablePiece && i < player1Pieces.Count; player1HasUsablePiece = CanUsePiece(player1Pieces[i]), i++) {}
		
		bool player2HasUsablePiece = false;
		for (int i = 0; !player2HasUsablePiece && i < player2Pieces.Count; player2HasUsablePiece = CanUsePiece(player2Pieces[i]), i++) {}
		
		// The game ends as soon as either side has no usable piece left. The winner is player 1
		// exactly when player 2 has none, so if both run out on the same frame player 1 wins.
		if (!player1HasUsablePiece || !player2HasUsablePiece) {
			isPlayer1Winner = !player2HasUsablePiece;
			currentWinner = isPlayer1Winner ? WINNER.WHITE : WINNER.BLACK;
			// Queued on every frame the condition holds until the result screen takes over.
			ChangeState(STATE_END_OF_GAME);
		}
	}
	
	/// <summary>
	/// Pause menu: INIT shows the pause camera and items and freezes time; EXIT hides them and
	/// unfreezes time, keeping the background when settings is next.
	/// </summary>
	private void updateIGM()
	{
        if (currentStateAction == STATE_ACTION_INIT)
		{
			EnablePauseCamera(true);
			ShowMenuBackground(true);
        	ShowIGMItems(true);

			ShowSettingsItems(false);
			ShowPlayerInformation(false);
			GUIManager.instance.buttonPause.SetActive(false);
			ResetAllPiecesVisibility();
            PausePhysics(true);
        }
        else if (currentStateAction == STATE_ACTION_UPDATE)
        {
            // BACK KEY: resumes as the button does, also after a visit to settings.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                TriggerActionResume();
            }
        }
        else if (currentStateAction == STATE_ACTION_EXIT)
        {
            if (currentState != STATE_SETTINGS)
            {
                ShowMenuBackground(false);
            } 
            ShowIGMItems(false);
			PausePhysics(false);
        }
    }
	
	/// <summary>
	/// Runs one frame of the state machine. In the EXIT phase it runs the previous state's handler
	/// for its exit branch; then it moves the phase to INIT of the new state, and after an INIT
	/// frame on to UPDATE.
	/// </summary>
	private void UpdateStateMachine()
	{
		// The phase and state are copied first, because the handler may call ChangeState during
		// this frame.
		int localStateAction = currentStateAction;
		int localState = currentState;
		
		if (currentStateAction == STATE_ACTION_EXIT)
		{
			localState = previousState;   
			Debug.Log("here!");
		}
		
		updateTutorial();
		
		switch (localState)
		{
			case STATE_INITIALIZE:
				UpdateStateInitialize();
				break;
			
			case STATE_MENU:
				UpdateStateMenu();
				break;

			case STATE_SETTINGS:
			    Debug.Log("STATE_SETTINGS");
				UpdateStateSettings();
				break;
			
			case STATE_BOARD:
				UpdateStateBoard();
				break;
			
			case STATE_PIECE:
				UpdateStatePiece();
				break;
			
			case STATE_END_OF_GAME:
				UpdateStateResultScreen();
				break;
			
			case STATE_IGM:
				updateIGM();
				break;
		}
		
		
		// The new state's INIT is queued only when the exit handler left previousState and the
		// phase unchanged; a STATE_NONE frame, as before the first state, also queues INIT.
		if (((localState == previousState) && (localStateAction == currentStateAction) && (currentStateAction == STATE_ACTION_EXIT)) || ((localState == STATE_NONE)))
		{
			ChangeState(currentState, STATE_ACTION_INIT);
		}

		// After one INIT frame with no state change, the phase becomes UPDATE.
		if ((localState == currentState) &&  ((currentStateAction == STATE_ACTION_INIT)))
		{
			ChangeState(currentState, STATE_ACTION_UPDATE);
		}
	}
	
	/// <summary>
	/// The state machine is the whole per-frame logic.
	/// </summary>
	private void Update()
	{
		UpdateStateMachine();
	}

	/// <summary>
	/// Hides every enabled piece that is closer to the camera than 90% of the selected piece's
	/// distance; for example, with the selected piece at 10 units, any piece nearer than 9 units is
	/// hidden.
	/// </summary>
	private void HidePiecesThatBother()
	{
		if (selectedPiece == null) {
			return;
		}

		float distanceToSelectedPiece = Vector3.Distance(Camera.main.transform.position, selectedPiece.gameObject.transform.position);
		foreach (Piece piece in allPieces) 
		{
			if (piece.isPieceEnabled() && (piece != selectedPiece)) 
			{
				float distanceToCurrentPiece = Vector3.Distance(Camera.main.transform.position, piece.gameObject.transform.position);
				bool allow = (distanceToCurrentPiece > distanceToSelectedPiece*HIDING_PIECE_DISTANCE_TOLERANCE);
				SeeThroughGameObject(piece, !allow);
			}
		}
	}
	
	/// <summary>
	/// Makes every enabled piece visible and tappable again.
	/// </summary>
	private void ResetAllPiecesVisibility()
	{
		foreach (Piece piece in allPieces) 
		{
			SeeThroughGameObject(piece, false);
		}
	}
	
	/// <summary>
	/// Deactivates every piece GameObject except those listed in exclude that are still enabled; a
	/// null or empty exclude deactivates all of them.
	/// </summary>
	private void DisableAllPiecesGameObjects(GameObject[] exclude)
	{
		foreach (Piece piece in allPieces) 
		{
			bool active = false;
			if (exclude != null && exclude.Length > 0)
			{
				for (int i = 0; !active && i < exclude.Length; i++)
				{
					Piece p = exclude[i].GetComponent<Piece>();
					if (p.isPieceEnabled()) {
						active = (piece == p);
					}
				}
			}
			piece.gameObject.SetActive(active);
		}
	}
	
	/// <summary>
	/// Usable means the piece exists, is enabled, and has isUsable set.
	/// </summary>
	private bool CanUsePiece(Piece piece) {
		bool canUse = (piece != null) && piece.isPieceEnabled() && piece.isUsable;
		return canUse;
	}
	
	/// <summary>
	/// Flickable means usable and not yet flicked in this selection.
	/// </summary>
	private bool CanFlickPiece(Piece piece) 
	{
		bool canFlick = !flicked && (piece != null) && CanUsePiece(piece);
		return canFlick;
	}

	/// <summary>
	/// A piece can be selected if it exists, is enabled, isn't already selected, belongs to the
	/// side moving, is usable unless picking up is allowed, and is the tutorial piece whenever
	/// selection is locked.
	/// </summary>
	private bool CanSelectPiece(Piece piece) 
	{
		bool canSelect = (piece != null) && piece.isPieceEnabled() && piece != selectedPiece;
		if (canSelect)
		{
			canSelect &= isSettingPickupPiece ? true : CanUsePiece(piece);
		}
		if (canSelect)
		{
			canSelect &= (piece.isPlayer1 == isPlayer1Turn);
		}
		if (canSelect)
		{
			canSelect &= (!isLockPieceSelection) || (isLockPieceSelection && piece == tutorialTapToSelectPiece);
		}
		if (piece != null && piece.isPieceEnabled()) {
			Debug.Log("CanSelectPiece(piece=" + piece + ",isWhite=" + piece.isPlayer1 + ",isUsable=" + piece.isUsable + ",canSelect=" + canSelect + ")");
		}
		return canSelect;
    }



    /// <summary>
    /// Picks up the selected piece and ends the turn 1.5 s later; the guard is cleared first so
    /// that EndOfTurn runs.
    /// </summary>
    private void PickupSelectedPiece() 
	{
		if (selectedPiece != null) {
			selectedPiece.Pickup();
			endOfTurnCalled = false;
			// The string form needs the coroutine's method name exactly.
			StartCoroutine("DelayedEndOfTurn");
		}
	}
	
	private IEnumerator DelayedEndOfTurn() 
	{
		// WaitForSeconds uses scaled time, so the delay stops while the game is paused.
		yield return new WaitForSeconds(1.5f);
		EndOfTurn();
	}
	
	/// <summary>
	/// Shows the selector root when either its mark or its light is on, and always hides the hit
	/// highlight and the direction mark.
	/// </summary>
	private void EnablePieceSelector(bool enabled, bool keeplight) 
	{
		pieceSelector.SetActive(enabled || keeplight);
		pieceSelectorMark.SetActive(enabled);
		pieceSelectorLight.SetActive(keeplight);
		
		pieceHitHighlight.SetActive(false);
		pieceHitHighlightMark.SetActive(false);
		pieceHitHighlightLight.SetActive(false);
		
		pieceDirectionMark.SetActive(false);
	}
	
	/// <summary>
	/// Aims a ray from the selected piece along flickDirection to find the first thing in the way,
	/// points the hit highlight at it, and draws the aim line at a fixed height to that hit or to
	/// full length.
	/// </summary>
	private void UpdatePieceDirectionMark() {
		if (selectedPiece != null) {
			// Other pieces are put on the Piece layer only for this ray, so the line can stop at
			// them.
			SetPiecesLayer( LayerMask.NameToLayer(LAYER_PIECE), selectedPiece);
			
			Vector3 origin = selectedPiece.gameObject.transform.position;
			Vector3 endPosition = flickDirection * pieceDirectionMarkLength;
			Vector3 endPoint = origin + endPosition;
			RaycastHit hit = new RaycastHit();
			bool hitted = Physics.Raycast(origin, endPosition, out hit, pieceDirectionMarkLength);
			if (hitted) {
				GameObject hitGameObject = hit.transform.gameObject;
				if (hitGameObject != null) {
					Selector hitSelector = pieceHitHighlight.GetComponent<Selector>();
					if (hitSelector != null) {
						Piece piece = hitGameObject.GetComponent<Piece>();
						hitSelector.SetTarget(piece);
					}
					endPoint = hit.point;
				}
			}

			LineRenderer lineRenderer = pieceDirectionMark.GetComponent<LineRenderer>();
			lineRenderer.SetPosition(0, new Vector3(origin.x, pieceDirectionMarkHeight, origin.z));
			lineRenderer.SetPosition(1, new Vector3(endPoint.x, pieceDirectionMarkHeight, endPoint.z));
			
			// This leaves other pieces on Ignore Raycast, which a default raycast skips; while no
			// flick has been made, HidePiecesThatBother puts the unhidden ones back on Piece at
			// the start of the next frame, before taps are read.
			SetPiecesLayer( LayerMask.NameToLayer(LAYER_IGNORE_RAYCAST), selectedPiece);
		}
	}
	
	private Piece GetPieceReleased() 
	{
		return GetPieceTapped(POINTER_STATE_UP);
	}
	
	private Piece GetPieceHeld() {
		return GetPieceTapped(POINTER_STATE_HELD);
	}
	
	private Piece GetPiecePressed() 
	{
		return GetPieceTapped(POINTER_STATE_DOWN);
	}
	
	/// <summary>
	/// Returns the piece under the pointer when Fire1 is in the asked phase this frame, and null
	/// otherwise.
	/// </summary>
	private Piece GetPieceTapped(int pointerState) 
	{
		Piece foundPiece = null;
		
		bool canSelect = false;
		if (pointerState == POINTER_STATE_DOWN) {
			canSelect = Input.GetButtonDown("Fire1");
		} else if (pointerState == POINTER_STATE_HELD) {
			canSelect = Input.GetButton("Fire1");
		} else if (pointerState == POINTER_STATE_UP) {
			canSelect = Input.GetButtonUp("Fire1");
		} 
		
		if (canSelect) 
		{
			return GetPieceOnMousePosition();
		}
		
		return foundPiece;
	}

	/// <summary>
	/// Casts from the camera through the mouse using the default layer mask, so pieces on Ignore
	/// Raycast aren't found; it returns null when nothing, or something that isn't a piece, is hit.
	/// </summary>
	private Piece GetPieceOnMousePosition() {
		Piece foundPiece = null;
		RaycastHit hit;
		hit = new RaycastHit();
		bool hitted = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
		
		if (hitted) 
		{
			GameObject gObject = hit.transform.gameObject;
            
			foundPiece = gObject.GetComponent<Piece>();
		}
		return foundPiece;
	}
	
	/// <summary>
	/// A hidden piece is made see-through or invisible, moved to Ignore Raycast so taps reach
	/// what is behind it, and its mark is turned off.
	/// </summary>
	private void SeeThroughGameObject(Piece target, bool hide)
	{
		if (target != null && target.isPieceEnabled())
		{
			Renderer renderer = target.gameObject.GetComponent<Renderer>();
			
			// With transparency on, a hidden piece stays rendered but gets the see-through
			// material; otherwise it is switched off and keeps its side's material.
			if (isTransparencyOcclusion)
			{
				target.setPieceVisibility(true);
				renderer.material = hide ? materialPieceNotvisible : (target.isPlayer1 ? materialPieceVisible : materialPieceVisiblePlayer2);
			}
			else
			{
				target.setPieceVisibility(!hide);
				renderer.material = target.isPlayer1 ? materialPieceVisible : materialPieceVisiblePlayer2;	
			}

			target.gameObject.layer = hide ? LayerMask.NameToLayer(LAYER_IGNORE_RAYCAST) : LayerMask.NameToLayer(LAYER_PIECE);

			PieceMark pieceMark = target.gameObject.GetComponentInChildren<PieceMark>();
			if (pieceMark != null)
			{
				Renderer pieceMarkRenderer = pieceMark.GetComponentInChildren<Renderer>();
				if (pieceMarkRenderer != null)
				{
					pieceMarkRenderer.enabled = !hide;
				}
			}
		}
	}
	
	/// <summary>
	/// Selecting, or passing null to clear, resets the flicked flag, moves the selector light and
	/// points the follow camera at the piece.
	/// </summary>
	private void SelectPiece(Piece piece) 
	{
		flicked = false;
		
	    selectedPiece = piece;
		
		HighlightPiece(piece, false);
		
		if (selectedPiece != null) {
			followCameraScript.SetTarget(piece.gameObject.transform);
			// Offers the pickup button only to a human, and only for a piece that isn't usable.
			if (isSettingPickupPiece) {
				GUIManager.instance.buttonPickup.SetActive(!selectedPiece.isUsable && (currentPlayer == IS_HUMAN));
			}
		}
	}
	
	/// <summary>
	/// Moves the selector to the piece, or removes it for null, with its light on and blinking when
	/// asked; the mark stays off.
	/// </summary>
	private void HighlightPiece(Piece piece, bool blink) {
		Selector selector = pieceSelector.GetComponent<Selector>();
		if (selector != null) {
			selector.EnableLightBlink(blink);
			selector.SetTarget(piece);
			bool allow = (piece != null);
			EnablePieceSelector(false, allow);
		}
	}
	
	/// <summary>
	/// Folds 0 to 1 into a triangle that peaks at 0.5: 0.25 gives 0.5, 0.5 gives 1, and 0.75 gives
	/// 0.5.
	/// </summary>
	private float PowerBarValueNormalization(float value)
	{
		float val = 2 * value;
		if (value > 0.5)
		{
			val = 2 - val;
		}
		return val;
	}
	
	/// <summary>
	/// Human flicks pass 0, which selects the default push height and the pointer-based push point.
	/// </summary>
	private void FlickPiece(Piece piece)
	{
	    FlickPiece(piece, 0);
	}

	/// <summary>
	/// Pushes the piece along the horizontal direction of swipeDelta with an impulse scaled by the
	/// swipe length. A heightPercent of exactly 0 means a human flick, so an AI value of 0 is
	/// handled the same way.
	/// </summary>
	private void FlickPiece(Piece piece, float heightPercent)
	{
		bool powerLoading = false;
		if (heightPercent == 0)
		{
			powerLoading = true;
			heightPercent = flickHeightPercentage;
		}
		SoundManager.instance.PlaySfx(sfxFlick);
		Rigidbody rBody = piece.gameObject.GetComponent<Rigidbody>();
		Renderer renderer = piece.gameObject.GetComponent<Renderer>();
		if(rBody != null && renderer != null) {						
			// The push height is that fraction of the mesh's bounding height used as a world Y;
			// for example, a mesh 3 units tall at 0.33 gives Y 0.99.
			float heightOfMesh = renderer.bounds.max.y - renderer.bounds.min.y;
			float hitPointHeight = heightOfMesh * heightPercent;

			Vector3 swipePoint = new Vector3(selectedPiece.gameObject.transform.position.x, hitPointHeight, selectedPiece.gameObject.transform.position.z);
            // For a human flick, the push point becomes wherever the ray through the swipe's start
            // lands, when it hits anything.
            if (powerLoading)
            {
                RaycastHit hit = new RaycastHit();
                bool hitted = Physics.Raycast(Camera.main.ScreenPointToRay(pointerStart), out hit);
                if (hitted)
                {
                    swipePoint = hit.point;
                }

            }

            // Keeps only the X and Z of the unit swipe direction; a zero swipeDelta normalizes to
            // zero and gives no push.
            swipeVector = new Vector3(swipePoint.x + swipeDelta.normalized.x, swipePoint.y, swipePoint.z + swipeDelta.normalized.z) - swipePoint;
            Debug.Log("swipeVector = " + swipeVector + "delta " + swipeDelta.normalized);
            float swipeMagnitude = swipeDelta.magnitude;
            // Strength is twice the world swipe length, clamped to between 1 and 35. For
            // swipeDelta (3, 0, 4), the length is 5, the factor is 10, and the impulse is (6, 0,
            // 8) times mass.
            float impulseFactor = Mathf.Clamp(2 * swipeMagnitude, 1, 35);
            // Multiplying by mass makes the piece's change in linear velocity the same for any
            // mass.
            rBody.AddForceAtPosition(swipeVector * impulseFactor * rBody.mass, swipePoint, ForceMode.Impulse);

		}
		
		// Restores any hidden pieces and opens the turn to end once the piece settles.
		ResetAllPiecesVisibility();
		flicked = true;
		endOfTurnCalled = false;
	}
	
	/// <summary>
	/// Sets the layer of every enabled piece except the one excluded, and does nothing before
	/// allPieces exists.
	/// </summary>
	private void SetPiecesLayer(int layer, Piece excludePiece) 
	{
		if (allPieces != null) {
			foreach (Piece piece in allPieces) 
			{
				if ((piece.isPieceEnabled()) && (piece != excludePiece)) 
				{
					piece.gameObject.layer = layer;
				}
			}
		}
	}
	
	private void ResetPiecesLayer() 
	{
		SetPiecesLayer(LayerMask.NameToLayer(LAYER_PIECE), null);
	}

	/// <summary>
	/// Turns the piece camera 180 degrees for player 2, and turns the gameplay HUD 180 degrees on
	/// every call, except from settings, where the HUD turns only on player 2's turn.
	/// </summary>
	private void RotatePieceCamera()
	{
		if (!isPlayer1Turn) {
			cameraPiece.transform.Rotate(Vector3.forward, 180);
		}
		RectTransform rotateHud = GUIManager.instance.hudGameplay.GetComponent<RectTransform>();
		if (currentState == STATE_SETTINGS)
		{
			if (!isPlayer1Turn)
			{
				rotateHud.Rotate(Vector3.forward, 180);
			}
		}
		else
		{
			rotateHud.Rotate(Vector3.forward, 180);
		}
	}

	private void RotateTopViewCamera()
	{
		topCameraGameObject.transform.Rotate(Vector3.forward, 180);
	}
	
	/// <summary>
	/// The pause camera and the gameplay cameras are shown one at a time.
	/// </summary>
	private void EnablePauseCamera(bool enabled)
	{
		cameraPausePivot.SetActive(enabled);
		followCameraGameObject.SetActive(!enabled);
		topCameraGameObject.SetActive(!enabled);
	}
	
	private void EnableTopViewCamera()
	{
		followCameraGameObject.SetActive(false);
		topCameraGameObject.SetActive(true);
	}
	
	/// <summary>
	/// EnablePauseCamera(false) turns both gameplay cameras on, and the top camera is then turned
	/// off again.
	/// </summary>
	private void EnableFollowCamera()
	{
		EnablePauseCamera(false);
		topCameraGameObject.SetActive(false);
		followCameraGameObject.SetActive(true);
	}

	private void SetPlayerInformation()
	{
		SetPlayerInformation(null);
	}
	
	/// <summary>
	/// A null info shows the default turn label for the mode and the side to move.
	/// </summary>
	private void SetPlayerInformation(string info)
	{
		Text turnText = GUIManager.instance.textPlayerIndicator.GetComponent<Text>();
		if (turnText != null)
		{
			if (info != null)
			{
				turnText.text = info;
			}
			else
			{
				if (playMode == PLAYMODE.HUMAN_CPU)
				{
					turnText.text = isPlayer1Turn ? TEXT_TURN_WHITE : TEXT_CPU;
				}
				else if (playMode == PLAYMODE.CPU_CPU)
				{
					turnText.text = TEXT_CPU;
				}
				else
				{
					turnText.text = isPlayer1Turn ? TEXT_TURN_WHITE : TEXT_TURN_BLACK;
				}
			}
		}
	}
	
	/// <summary>
	/// A null info hides the hint panel; any other value shows it with that text.
	/// </summary>
	private void ShowTextInformation(string info)
	{
		if (info == null)
		{
			GUIManager.instance.textInformation.SetActive(false);
		}
		else
		{
			GUIManager.instance.textInformation.SetActive(true);
			Text hintText = GUIManager.instance.textInformation.GetComponentInChildren<Text>();
			if (hintText != null && info != null)
			{
				hintText.text = info;
			}
		}
	}
	
	/// <summary>
	/// Sets the image of the given object to player 1's or player 2's sprite, by whose turn it is.
	/// </summary>
	private void SetPlayerSprite(GameObject button, Sprite spritePlayer1, Sprite spritePlayer2)
	{
		Image imageButton = button.GetComponent<Image>();
		if (imageButton != null) 
		{
			imageButton.sprite = isPlayer1Turn ? spritePlayer1 : spritePlayer2;
		}
	}
	
	private void SetupPlayerSprites()
	{
		SetPlayerSprite(GUIManager.instance.imagePlayerIndicator, spritePlayer1, spritePlayer2);
	}
	
	/// <summary>
	/// Passes the turn: it flips the side, turns the board watch point around, starts the new
	/// side's player or AI, resets the camera to the board view and re-enters the board state;
	/// during the swipe tutorial it only advances the tutorial.
	/// </summary>
	private void EndOfTurn()
	{
		// Guards against repeated calls in one turn. UpdateEndOfTurn can fire on several frames,
		// and the tutorial and the coroutine also call it. FlickPiece and PickupSelectedPiece clear
		// this flag, so one flick or pickup yields at most one turn change.
		if (endOfTurnCalled)
		{
			return;
		}
		
		// After the first tutorial flick the turn is held back, and the clean-up step passes it
		// later.
		if (ShouldDisplayTutorial() && currentTutorialState == TUTORIAL_STATE_SWIPE_TO_FLICK)
		{
			SetupNextTutorial();
		}
		else 
		{
			showTutorialAim = true;
			isPlayer1Turn = !isPlayer1Turn;
			
            playturnCount++;

            // Each turn change swings the watch point's parent 180 degrees, so the board camera
            // looks from the new mover's side.
            cameraBoardWatchPoint.transform.parent.transform.Rotate(Vector3.up, 180f);
			// Must run after the side flips, so the right player or AI starts.
			initTurn();
			cameraPieceRoot.transform.localPosition = Vector3.zero;
			cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
			EnableBoardView();
			
			// Without board rotation, the piece camera and HUD are flipped instead for player 2.
			if (!isBoardRotation)
			{
				RotatePieceCamera();
			}
			
			// From the board this re-enters its INIT with no EXIT; from the piece view the piece
			// view's exit branch runs first.
			ChangeState(STATE_BOARD);
		}
		// Set in both branches, so the tutorial branch also blocks further calls until the guard
		// is cleared.
		endOfTurnCalled = true;
	}
	
	/// <summary>
	/// Queues the result screen after one second of scaled time.
	/// </summary>
	private IEnumerator EndOfGame() 
	{
		yield return new WaitForSeconds(1);
		ChangeState(STATE_END_OF_GAME);
	}
	
	public void ExitButtonPressed()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Cycles HUMAN_CPU, HUMAN_HUMAN, CPU_CPU and back, clears tutorial locks, queues the welcome
	/// step again only for HUMAN_CPU, and stores the mode.
	/// </summary>
	public void TriggerActionToggleMultiplayer()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		
		if(playMode < PLAYMODE.CPU_CPU) {
			playMode++;
		}
		else {
			playMode = PLAYMODE.HUMAN_CPU;
		}

		SetupTutorialState(TUTORIAL_STATE_NONE);
		if (playMode == PLAYMODE.HUMAN_CPU)
		{
			nextTutorialState = TUTORIAL_STATE_WELCOME;
		}

		SetGameModeSprite();
		PlayerPrefs.SetInt(PLAYER_PREFERENCES.GAME_MODE.ToString(), (int)playMode);
	}
	
	/// <summary>
	/// Starts a match from the menu: ad, music, first turn, board camera and session counters, then
	/// the board state, whose INIT shows any queued tutorial step.
	/// </summary>
	public void TriggerActionPlay()
	{
		// ADS CONFIGURATION
		showInterstitial ();

		// PLAY
		SoundManager.instance.PlayDelayedMusic(music_ingame1);
		SoundManager.instance.PlaySfx(sfxButton);
		// initTurn runs before EnableBoardView and the state change, so the board's first UPDATE
		// already knows if a CPU moves.
		initTurn();
		Debug.Log("cameraPieceRoot = " + cameraPieceRoot);
		cameraPieceRoot.transform.localPosition = Vector3.zero;
		cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
		EnableBoardView();
		playSession = Time.time;
		playturnCount = 0;
		playBoardSession = 0;
		playActionSession = 0;
		TrackingSendMatchStart("PLAY");
		ChangeState(STATE_BOARD);

		TrackingSendGameSetting("PLAY");
	}
	
	private void SetGameModeSprite()
	{
		Image imageButton = GUIManager.instance.buttonGameMode.GetComponent<Image>();
		if (imageButton != null) 
		{
			if (playMode == PLAYMODE.HUMAN_CPU)
			{
				imageButton.sprite = spritePlayerVsAI;
			}
			else if (playMode == PLAYMODE.HUMAN_HUMAN)
			{
				imageButton.sprite = spritePlayerVsPlayer;
			}
			else if (playMode == PLAYMODE.CPU_CPU)
			{
				imageButton.sprite = spriteAIVsAI;
			}
		}
	}
	
	/// <summary>
	/// Returns from the pause menu to the remembered board or piece state and shows the gameplay
	/// cameras.
	/// </summary>
	public void TriggerActionResume()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		if (ShouldDisplayTutorial())
		{
			// Queues the current step again, so the INIT of the state resumed below shows its hint
			// or lock set-up again after the pause menu. The step before is not replayed, since the
			// clean-up step would pass the turn.
			nextTutorialState = currentTutorialState;
		}
		EnableFollowCamera();
		// If the pause menu was reached from neither board nor piece view, stateBeforePause is
		// still STATE_NONE or a state from an earlier pause.
		ChangeState(stateBeforePause);
		
		TrackingSendGameSetting("RESUME");
	}
	
	/// <summary>
	/// Picks up the selected piece from the button and hides the button.
	/// </summary>
	public void TriggerButtonPressedPickup()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		PickupSelectedPiece();
		GUIManager.instance.buttonPickup.SetActive(false);
	}

	/// <summary>
	/// The next button moves the tutorial on when no timer is pending.
	/// </summary>
	public void TriggerButtonPressedTutorialNext()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		SetupNextTutorial();
	}

	/// <summary>
	/// Returns from the piece view to the board view for the same side; with board rotation off,
	/// player 2's piece camera is flipped again.
	/// </summary>
	public void GotoBoardMode() 
	{
		cameraPieceRoot.transform.localPosition = Vector3.zero;
		cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
		EnableBoardView();
		
		if (!isPlayer1Turn && !isBoardRotation)
		{
			cameraPiece.transform.Rotate(Vector3.forward, 180);
		}
		
		ChangeState(STATE_BOARD);
	}
	
	public void TriggerBoardButtonPressed()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		GotoBoardMode();
	}
	
	/// <summary>
	/// Remembers a board or piece state before going to the main menu; from other states the
	/// remembered state is left as it is.
	/// </summary>
	public void TriggerMenuButtonPressed()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		if (currentState == STATE_BOARD || currentState == STATE_PIECE)
		{
			stateBeforePause = currentState;
		}
		ChangeState(STATE_MENU);
	}

    /// <summary>
    /// Remembers a board or piece state so that resume can return to it, then opens the pause menu.
    /// </summary>
    public void TriggerIGMButtonPressed()
    {
        SoundManager.instance.PlaySfx(sfxButton);
        if (currentState == STATE_BOARD || currentState == STATE_PIECE)
        {
            stateBeforePause = currentState;
        }
        ChangeState(STATE_IGM);
    }

    /// <summary>
    /// Goes back to whatever state came before the current one; for example, settings opened from
    /// the pause menu returns to the pause menu.
    /// </summary>
    public void TriggerBackButtonPressed()
    {
        SoundManager.instance.PlaySfx(sfxButton);
		ChangeState(previousState);
    }
	
	public void TriggerActionSettings()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		Debug.Log("TriggerActionSettings()");
		ChangeState(STATE_SETTINGS);
	}

	/// <summary>
	/// Reads the toggle's new value and stores it; the drag handlers read isInvertedCamera each
	/// frame.
	/// </summary>
	public void TriggerToggleInvertedCamera()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		Toggle toggleInvertedCamera = GUIManager.instance.buttonReverseDrag.GetComponent<Toggle>();
		if (toggleInvertedCamera != null) {
			isInvertedCamera = toggleInvertedCamera.isOn;
			PlayerPrefs.SetInt(PLAYER_PREFERENCES.INVERTED_CAMERA.ToString(), isInvertedCamera ? SETTING_ON : SETTING_OFF);
		}
	}
	
	/// <summary>
	/// Applies the new value right away by flipping the piece camera and HUD, then stores it.
	/// </summary>
	public void TriggerToggleBoardRotation()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		Toggle toggleBoardRotation = GUIManager.instance.buttonBoardRotation.GetComponent<Toggle>();
		if (toggleBoardRotation != null)
		{
			isBoardRotation = toggleBoardRotation.isOn;
			if (currentState != STATE_NONE)
			{
				RotatePieceCamera();
			}
		}
		PlayerPrefs.SetInt(PLAYER_PREFERENCES.SCREEN_ROTATION.ToString(), isBoardRotation ? SETTING_ON : SETTING_OFF);
	}
	
	public void TriggerToggleStartupTips()
	{
		SoundManager.instance.PlaySfx(sfxButton);
		Toggle startupTipsToggle = GUIManager.instance.buttonTips.GetComponent<Toggle>();
		if (startupTipsToggle != null) {
			isStartupTips = startupTipsToggle.isOn;
		}
		PlayerPrefs.SetInt(PLAYER_PREFERENCES.STARTUP_TIPS.ToString(), isStartupTips ? SETTING_ON : SETTING_OFF);
	}

    /// <summary>
    /// Flips sound, then stops everything or restarts music: in-game music once a pause has set
    /// stateBeforePause, otherwise the title music.
    /// </summary>
    public void TriggerActionToggleSound()
    {
        SoundManager.instance.soundOn = !SoundManager.instance.soundOn;
        if (!SoundManager.instance.soundOn)
        {
            SoundManager.instance.stopAll();
        }
        else if (stateBeforePause != STATE_NONE)
        {
            SoundManager.instance.PlayMusic(music_ingame1, true);
        }
        else
        {
            SoundManager.instance.PlayMusic(musicTitle, true);
        }
        PlayerPrefs.SetInt(PLAYER_PREFERENCES.SOUND.ToString(), SoundManager.instance.soundOn ? SETTING_ON : SETTING_OFF);
        SetSoundSprite();
    }

    private void SetSoundSprite() {
        Button imageButton = GUIManager.instance.buttonSound.GetComponent<Button>();
        if (imageButton != null)
        {
            imageButton.image.sprite = SoundManager.instance.soundOn ? spriteSoundOn : spriteSoundOff;
        }
    }

	/// <summary>
	/// Reads the touch speed from the slider and stores it.
	/// </summary>
	public void OnSliderPanSpeedUpdate()
	{
		Slider slider = GUIManager.instance.sliderTouchSpeed.GetComponentInChildren<Slider>();
		if (slider != null) 
		{
			touchSpeed = slider.value;
		}
		PlayerPrefs.SetFloat(PLAYER_PREFERENCES.SPEED_TOUCH.ToString(), touchSpeed);
	}
	
	/// <summary>
	/// Resets the match to player 1 with pieces and AIs restarted and the board camera rebuilt,
	/// then returns to the main menu with title music.
	/// </summary>
	public void GoToMainMenu()
	{
		
		// Undoes the 180-degree HUD flip applied for player 2 when board rotation is off. The
		// result screen has undone it already.
		if (!isBoardRotation && !isPlayer1Turn && currentState != STATE_END_OF_GAME) {
			RectTransform rotateBoard = GUIManager.instance.hudGameplay.GetComponent<RectTransform>();
			rotateBoard.Rotate(Vector3.forward, 180);
		}
		EnableFollowCamera();
		Debug.Log(" restart end "+ Camera.main);
		cameraPieceRoot.transform.localPosition = Vector3.zero;
		cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
		Camera.main.fieldOfView = MAX_FIELD_OF_VIEW;
		cameraPiece.transform.localEulerAngles = new Vector3(53, 0, 0);
		followCameraScript.SetTarget(cameraBoardWatchPoint.transform, true, true);
		// On player 2's turn the watch point has been swung an odd number of times, so one more
		// swing brings it back to player 1's side.
		if (!isPlayer1Turn)
			cameraBoardWatchPoint.transform.parent.transform.Rotate(Vector3.up, 180f);


		selectedPiece = null;
		flicked = false;

		currentAIScript = null;
		isPlayer1Turn = true;
		isGameStarted = false;
		isLevel = false; 

		currentWinner = WINNER.NONE;
		
		currentPlayer = IS_HUMAN;

		blackAI.GetComponent<AIManager>().ResetAI();
		whiteAI.GetComponent<AIManager>().ResetAI();

		// Every piece is restored, including pieces that were disabled.
		foreach (Piece piece in allPieces) {
			piece.RestartPiece();
		}

		//Restart Tracking
		CustomEventManager.Reset();
		CustomEventManager.EVENT_GAME_START.Add("time", Time.deltaTime);
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_GAME_START, CustomEventManager.EVENT_GAME_START);
		
		ChangeState(STATE_MENU);
		SoundManager.instance.PlayMusic(musicTitle, true);
	}
	
	/// <summary>
	/// Resets the match the same way as GoToMainMenu, then starts a new one straight away, as
	/// TriggerActionPlay does.
	/// </summary>
	public void TriggerRestartGame()
	{
		SoundManager.instance.PlaySfx(sfxButton);

		
		if (!isBoardRotation && !isPlayer1Turn && currentState != STATE_END_OF_GAME) {
			RectTransform rotateBoard = GUIManager.instance.hudGameplay.GetComponent<RectTransform>();
			rotateBoard.Rotate(Vector3.forward, 180);
		}
		EnableFollowCamera();
		Debug.Log(" restart end "+ Camera.main);
		cameraPieceRoot.transform.localPosition = Vector3.zero;
		cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
		Camera.main.fieldOfView = MAX_FIELD_OF_VIEW;
		cameraPiece.transform.localEulerAngles = new Vector3(53, 0, 0);
		followCameraScript.SetTarget(cameraBoardWatchPoint.transform, true, true);
		if (!isPlayer1Turn)
			cameraBoardWatchPoint.transform.parent.transform.Rotate(Vector3.up, 180f);
		
		selectedPiece = null;
		flicked = false;

        currentAIScript = null;
		isPlayer1Turn = true;
        isGameStarted = false;
		isLevel = false;
		currentWinner = WINNER.NONE;

		currentPlayer = IS_HUMAN;

		blackAI.GetComponent<AIManager>().ResetAI();
		whiteAI.GetComponent<AIManager>().ResetAI();

		foreach (Piece piece in allPieces) {
			piece.RestartPiece();
		}

		//Restart Tracking
		CustomEventManager.Reset();
		CustomEventManager.EVENT_GAME_START.Add("time", Time.deltaTime);
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_GAME_START, CustomEventManager.EVENT_GAME_START);

		// The reset comes first, so the new first turn is set up for player 1 with fresh AIs.
		showInterstitial ();
		SoundManager.instance.stopMusic();
		SoundManager.instance.PlayMusic(music_ingame1, true);
		initTurn();
		cameraPieceRoot.transform.localPosition = Vector3.zero;
		cameraPieceRoot.transform.localRotation = Quaternion.Euler(0f, m_LookAngle = 0f, 0f);
		EnableBoardView();
		TrackingSendMatchStart("RESTART");
		ChangeState(STATE_BOARD);
		playSession = Time.time;
		playBoardSession = 0;
		playActionSession = 0;
		playturnCount = 0;
	}
	
	/// <summary>
	/// Aims from the camera, taken at the piece's height, toward the piece, so the flick goes where
	/// the camera looks. For example, camera (0, 10, -10) and piece (0, 1, 0) give (0, 0, 10),
	/// normalized to (0, 0, 1).
	/// </summary>
	private void UpdateFlickDirectionVectorBasedOnCamera()
	{
		if (selectedPiece != null) {
			cameraInPieceYPosition = new Vector3(Camera.main.transform.position.x, selectedPiece.gameObject.transform.position.y, Camera.main.transform.position.z);
			flickDirection = selectedPiece.transform.position - cameraInPieceYPosition;
			flickDirection.Normalize();
		}
	}
	
	/// <summary>
	/// Each tracking method resets the shared event data, adds its fields and sends one Analytics
	/// custom event.
	/// </summary>
	private void TrackingSendGameSetting(string location) {
		CustomEventManager.Reset();
		CustomEventManager.EVENT_GAME_SETTING.Add("location", location);
		CustomEventManager.EVENT_GAME_SETTING.Add("sound", SoundManager.instance.soundOn);
		CustomEventManager.EVENT_GAME_SETTING.Add("isBoardRotation", isBoardRotation);
		CustomEventManager.EVENT_GAME_SETTING.Add("isInvertedCamera", isInvertedCamera);
		CustomEventManager.EVENT_GAME_SETTING.Add("isStartupTips", isStartupTips);
		CustomEventManager.EVENT_GAME_SETTING.Add("touchSpeed", touchSpeed);
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_GAME_SETTING, CustomEventManager.EVENT_GAME_SETTING);
	}
	
	private void TrackingSendMatchStart(string location) {
		CustomEventManager.Reset();
		CustomEventManager.EVENT_MATCH_START.Add("from", location);
		if (playMode == PLAYMODE.HUMAN_CPU)
		{
			CustomEventManager.EVENT_MATCH_START.Add("match mode", "Human VS CPU");
		}
		else if (playMode == PLAYMODE.HUMAN_HUMAN)
		{
			CustomEventManager.EVENT_MATCH_START.Add("match mode", "Human VS Human");
		}
		else if (playMode == PLAYMODE.CPU_CPU)
		{
			CustomEventManager.EVENT_MATCH_START.Add("match mode", "CPU VS CPU");
		}
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_MATCH_START, CustomEventManager.EVENT_MATCH_START);
	}
	
	/// <summary>
	/// Sends the session event when the application quits.
	/// </summary>
	void OnApplicationQuit() 
	{
		TrackingGameSession ("Quit");
		Debug.Log("quit");
	}
	
	private void TrackingGameSession(string sessionEnd) {
		CustomEventManager.Reset();
		CustomEventManager.EVENT_GAME_SESSION.Add("start", sessionStartFrom);
		CustomEventManager.EVENT_GAME_SESSION.Add("end", sessionEnd);
		CustomEventManager.EVENT_GAME_SESSION.Add("session", (Time.time - timeSessionStart));
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_GAME_SESSION, CustomEventManager.EVENT_GAME_SESSION);
	}
	
	/// <summary>
	/// Sends match length, time in board and piece views, turns and winner label for the mode.
	/// </summary>
	private void TrackingMatchSummary() {
		CustomEventManager.Reset();
		CustomEventManager.EVENT_MATCH_SUMMARY.Add("match session", playSession);
		CustomEventManager.EVENT_MATCH_SUMMARY.Add("board session", playBoardSession);
		CustomEventManager.EVENT_MATCH_SUMMARY.Add("action session", playActionSession);

		// The turn counter grows once per turn change, so halving it gives full rounds; 7 changes
		// give 3.
		CustomEventManager.EVENT_MATCH_SUMMARY.Add("turn", playturnCount/2);

		if (playMode == PLAYMODE.HUMAN_CPU)
		{
			CustomEventManager.EVENT_MATCH_SUMMARY.Add("match mode", "Human VS CPU ");
			if (currentWinner == WINNER.WHITE)
			{
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", "Human");
			}
			else {
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", TEXT_CPU);
			}
		}
		else if (playMode == PLAYMODE.HUMAN_HUMAN)
		{
			CustomEventManager.EVENT_MATCH_SUMMARY.Add("match mode", "Human VS Human ");
			if (currentWinner == WINNER.WHITE)
			{
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", "Human1");
			}
			else {
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", "Human2");
			}
		}
		else if (playMode == PLAYMODE.CPU_CPU)
		{
			CustomEventManager.EVENT_MATCH_SUMMARY.Add("match mode", "CPU VS CPU ");
			if (currentWinner == WINNER.WHITE)
			{
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", "CPU1");
			}
			else 
			{
				CustomEventManager.EVENT_MATCH_SUMMARY.Add("winner", "CPU2");
			}
		}
		Analytics.CustomEvent(CustomEventManager.EVENT_NAME_MATCH_SUMMARY, CustomEventManager.EVENT_MATCH_SUMMARY);
	}
	
	/// <summary>
	/// Debug rays for camera aim, flick direction, push vector and world swipe, drawn in the
	/// editor's Scene view.
	/// </summary>
	private void DebugSelectedPieceFlickDirection()
	{
		if (selectedPiece != null) {
			Debug.DrawRay(cameraInPieceYPosition, flickDirection, Color.yellow);
			Debug.DrawRay(selectedPiece.gameObject.transform.position, flickDirection * 10, Color.red);
			Debug.DrawRay(selectedPiece.gameObject.transform.position, swipeVector, Color.green);
			Debug.DrawRay(selectedPiece.gameObject.transform.position, swipeDelta, Color.magenta);
		}
	}
	
	/// <summary>
	/// Debug line for the selected piece's bounding height, from which flick push heights are
	/// measured.
	/// </summary>
	private void DebugSelectedPieceHeight() 
	{
		if (selectedPiece != null) {
			Renderer renderer = selectedPiece.gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				Vector3 position = selectedPiece.gameObject.transform.position;
				Vector3 topPosition = new Vector3(position.x, renderer.bounds.max.y, position.z);
				Vector3 bottomPosition = new Vector3(position.x, renderer.bounds.min.y, position.z);
				Debug.DrawLine(topPosition, bottomPosition, Color.blue);
			}
		}
	}
	
	/// <summary>
	/// Sets a button's interactable state when the object has a Button.
	/// </summary>
	private void SetButtonInteractable(GameObject buttonGameObject, bool interactable)
	{
		Button button = buttonGameObject.GetComponent<Button>();
		if (button != null) {
			button.interactable = interactable;
		}
	}

	/// <summary>
	/// Read access to the selected piece for other components.
	/// </summary>
	public Piece GetSelectedPiece()
	{
	return selectedPiece;
	}
}
