// The engine's part of the start: the scene that the editor would hold, built in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// Builds, in code, the objects that GameManager reaches through its fields or finds by name. It
/// also keeps the references Host needs for its commands and for show.
/// </summary>
public static class Scene
{
	public static GameManager game = null;
	/// <summary>
	/// Neither of these two buttons is a GUIManager field, so they are kept here for Host's Control
	/// lookup.
	/// </summary>
	public static GameObject buttonInfoNext = null;
	public static GameObject buttonBoard = null;
	public static Selector selector = null;
	public static LineRenderer swipePath = null;
	/// <summary>
	/// Filled by BuildPieces in the order White1..White8, then Black1..Black8.
	/// </summary>
	public static readonly List<Piece> pieces = new List<Piece>();

	/// <summary>
	/// The parent is set before localPosition, so the offset is in the parent's space; with a null
	/// parent it is a world position.
	/// </summary>
	private static GameObject Add(string name, Transform parent, Vector3 localPosition, params Type[] components)
	{
		GameObject gameObject = new GameObject(name, components);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = localPosition;
		return gameObject;
	}

	// Every GUIManager field gets an object with the component GameManager looks up on it.
	private static void BuildHud()
	{
		GUIManager gui = new GameObject("GUI", typeof(GUIManager)).GetComponent<GUIManager>();
		Transform canvas = gui.transform;
		Type[] button = { typeof(RectTransform), typeof(Image), typeof(Button) };
		Type[] text = { typeof(RectTransform), typeof(Text) };
		Type[] toggle = { typeof(RectTransform), typeof(Toggle) };
		Type[] image = { typeof(RectTransform), typeof(Image) };
		Dictionary<string, Type[]> kinds = new Dictionary<string, Type[]>();
		// Later rules override earlier ones. For example, "hudGameplay" first gets button parts
		// and then only a RectTransform. The three settings toggles get a Toggle in place of a
		// Button.
		foreach (FieldInfo field in typeof(GUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType == typeof(GameObject))
			{
				string name = field.Name;
				Type[] kind = name.StartsWith("text") ? text : (name.StartsWith("image") ? image : button);
				kind = name == "buttonTips" || name == "buttonReverseDrag" || name == "buttonBoardRotation" ? toggle : kind;
				kind = name == "sliderTouchSpeed" ? new Type[] { typeof(RectTransform), typeof(Slider) } : kind;
				kind = name.StartsWith("hud") ? new Type[] { typeof(RectTransform) } : kind;
				field.SetValue(gui, Add(name, canvas, Vector3.zero, kind));
			}
		}
		// Parenting these under hudGameplay means that hiding it also makes them inactive in the
		// hierarchy, which is what Show and click test.
		foreach (GameObject hudItem in new GameObject[] { gui.buttonPause, gui.buttonPickup, gui.textPlayerIndicator, gui.imagePlayerIndicator, gui.imagePlayerTextBackground, gui.textInformation })
		{
			hudItem.transform.parent = gui.hudGameplay.transform;
		}
		foreach (GameObject infoItem in new GameObject[] { gui.textInfoHeader, gui.textInfoTitle, gui.textInfoBody })
		{
			infoItem.transform.parent = gui.hudInfo.transform;
		}
		gui.textResultScreenTitle.transform.parent = gui.hudResultScreen.transform;
		gui.imagePlayerIndicatorResultScreen.transform.parent = gui.hudResultScreen.transform;
		// buttonInfoNext is visible only with the info panel, and buttonBoard only with the player
		// text background.
		buttonInfoNext = Add("buttonInfoNext", gui.hudInfo.transform, Vector3.zero, button);
		buttonBoard = Add("buttonBoard", gui.imagePlayerTextBackground.transform, Vector3.zero, button);
	}

	private static void BuildPieces(GameManager manager)
	{
		// Cleared first, so a second Build does not keep the older pieces.
		pieces.Clear();
		// Pieces with i below 8 are white at z = -6, the rest black at z = 6, and x runs from
		// -5.25 in steps of 1.5. For example, i = 9 gives Black2 at x = -3.75.
		for (int i = 0; i < 16; i++)
		{
			bool player1 = i < 8;
			Vector3 position = new Vector3(-5.25f + 1.5f * (i % 8), 1f, player1 ? -6f : 6f);
			GameObject gameObject = Add((player1 ? "White" : "Black") + (i % 8 + 1), null, position, typeof(Piece), typeof(Rigidbody), typeof(BoxCollider), typeof(Renderer));
			gameObject.layer = LayerMask.NameToLayer(GameManager.LAYER_PIECE);
			gameObject.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
			Renderer renderer = gameObject.GetComponent<Renderer>();
			renderer.size = new Vector3(1, 2, 1);
			renderer.material = player1 ? manager.materialPieceVisible : manager.materialPieceVisiblePlayer2;
			Piece piece = gameObject.GetComponent<Piece>();
			piece.isPlayer1 = player1;
			pieces.Add(piece);
			// The mark sits at the top of the piece: its centre plus half of its height of 2.
			Add("Mark", gameObject.transform, new Vector3(0, 1, 0), typeof(PieceMark), typeof(Renderer));
		}
	}

	private static GameObject AddCamera(string name, Transform parent, Vector3 localPosition, float pitch, bool main)
	{
		GameObject camera = Add(name, parent, localPosition, typeof(Camera));
		camera.transform.localEulerAngles = new Vector3(pitch, 0, 0);
		// Both the pause and piece cameras are tagged MainCamera; the top camera is not.
		camera.tag = main ? "MainCamera" : "Untagged";
		return camera;
	}

	private static Selector AddSelector(string name, string markName, string lightName)
	{
		GameObject root = new GameObject(name, typeof(Selector));
		Add(markName, root.transform, Vector3.zero, typeof(Renderer));
		Selector rootSelector = root.GetComponent<Selector>();
		// The light is a separate child, 3 units above the root, so blinking it does not hide the
		// mark.
		rootSelector.lightObject = Add(lightName, root.transform, new Vector3(0, 3, 0));
		return rootSelector;
	}

	public static void Build(string testPieceName)
	{
		BuildHud();
		GameObject sound = new GameObject("Sound", typeof(SoundManager));
		sound.GetComponent<SoundManager>().musicSource = Add("Music", sound.transform, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
		sound.GetComponent<SoundManager>().sfxSource = Add("Sfx", sound.transform, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();

		GameObject managerObject = new GameObject("GameManager");
		game = managerObject.AddComponent<GameManager>();
		// Every public Sprite, Material and AudioClip field gets a new object constructed with the
		// field's name. This must happen before BuildPieces, which reads the piece materials.
		foreach (FieldInfo field in typeof(GameManager).GetFields())
		{
			if (field.FieldType == typeof(Sprite) || field.FieldType == typeof(Material) || field.FieldType == typeof(AudioClip))
			{
				field.SetValue(game, Activator.CreateInstance(field.FieldType, field.Name));
			}
		}

		// The collider's centre is half a unit down, so the 16×16 top face lies at y = 0. Pieces
		// of height 2 placed at y = 1 stand on it.
		GameObject board = Add(GameManager.BOARD_NAME, null, Vector3.zero, typeof(BoxCollider), typeof(Renderer));
		board.layer = LayerMask.NameToLayer(GameManager.LAYER_BOARD);
		board.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		board.GetComponent<BoxCollider>().size = new Vector3(16, 1, 16);
		BuildPieces(game);

		// Only the first selector is kept for Show; the hit-highlight one is built but not stored.
		selector = AddSelector(GameManager.PIECE_SELECTOR, GameManager.PIECE_SELECTOR_MARK, GameManager.PIECE_SELECTOR_LIGHT);
		AddSelector(GameManager.PIECE_SELECTOR_HIT_HIGHLIGHT, GameManager.PIECE_SELECTOR_HIT_HIGHLIGHT_MARK, GameManager.PIECE_SELECTOR_HIT_LIGHT);
		new GameObject(GameManager.PIECE_DIRECTION_MARK, typeof(LineRenderer));
		swipePath = new GameObject(GameManager.SWIPE_PATH, typeof(LineRenderer)).GetComponent<LineRenderer>();

		GameObject watchPivot = Add("Camera - Watch Pivot", null, Vector3.zero);
		// The watch point is 6 up and 6 back from the pivot; the follow rig starts at its world
		// position.
		GameObject watchPoint = Add(GameManager.CAMERA_BOARD_WATCH_POINT, watchPivot.transform, new Vector3(0, 6, -6));
		GameObject pausePivot = Add(GameManager.CAMERA_PAUSE_PIVOT, null, Vector3.zero);
		AddCamera("Camera - Pause", pausePivot.transform, new Vector3(0, 14, -18), 35, true);
		game.followCameraGameObject = Add("Camera - Follow Rig", null, watchPoint.transform.position, typeof(FreeLookCam));
		game.cameraPieceRoot = Add("Camera - Piece Root", game.followCameraGameObject.transform, Vector3.zero);
		AddCamera(GameManager.CAMERA_PIECE, game.cameraPieceRoot.transform, new Vector3(0, 2.5f, -4.7f), 53, true);
		// Placed 20 above the board with a pitch of 90, so it looks straight down.
		game.topCameraGameObject = AddCamera("Camera - Top", null, new Vector3(0, 20, 0), 90, false);

		game.whiteAI = new GameObject("White AI", typeof(AIManager));
		game.blackAI = new GameObject("Black AI", typeof(AIManager));
		// The mask is one bit at the board's layer index. With "Board" at index 10 in the layer
		// table, it is 1 << 10 = 1024.
		game.swipeScreenToWorldCalculationLayer = 1 << LayerMask.NameToLayer(GameManager.LAYER_BOARD);
		// pieces[3] is White4.
		game.tutorialTapToSelectPieceGameObject = pieces[3].gameObject;
		// Find gives null when no name matches, including when there is no --test-piece; "?." then
		// leaves testPiece null.
		game.testPiece = pieces.Find(p => p.name == testPieceName)?.gameObject;
	}
}
