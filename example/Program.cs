// The start: builds the scene, runs frames and reads typed commands from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game without a screen. Main applies the flags and builds the scene. Each command
/// either sets the simulated pointer or key, or calls a GameManager handler; then it runs frames so
/// the game can react. Show reads the result back as text.
/// </summary>
public static class Host
{
	/// <summary>
	/// A swipe holds the pointer for SWIPE_FRAMES + 1 frames (i runs from 0 to 10 inclusive), so
	/// both the start and the end point are sent while held.
	/// </summary>
	private const int SWIPE_FRAMES = 10;
	/// <summary>
	/// Frames run after every input command before it returns, so the game's reaction is already in
	/// place when the next "show" reads the scene.
	/// </summary>
	private const int SETTLE_FRAMES = 2;

	public static void Main(string[] args)
	{
		string testPiece = null;
		// The loop stops at args.Length - 1, so every flag read has a value after it; a flag given
		// as the last argument is ignored. If a flag repeats, the last one wins.
		for (int i = 0; i + 1 < args.Length; i++)
		{
			testPiece = args[i] == "--test-piece" ? args[i + 1] : testPiece;
			PlayerPrefs.path = args[i] == "--prefs" ? args[i + 1] : PlayerPrefs.path;
		}
		Scene.Build(testPiece);
		// Ads stay on unless "--no-ads" appears anywhere in args, even as the value of another
		// flag.
		Scene.game.EnableADS = Array.IndexOf(args, "--no-ads") < 0;
		// Lets about 0.2 seconds of frames run (12 at 60 fps) so the scene's first frames happen
		// before the first screen is printed.
		Do("wait 0.2");
		// Starting with "show" prints the first screen before any input is read.
		string line = "show";
		// The loop ends when input runs out (ReadLine gives null) or when the game stops the
		// player loop.
		while (PlayerLoop.isRunning && line != null)
		{
			string output = Do(line);
			// An empty result, such as from "wait" or an input command while the game still runs,
			// prints nothing, not even a newline.
			Console.Write(output.Length > 0 ? output + "\n" : string.Empty);
			line = Console.ReadLine();
		}
		// Also sent after input runs out, so Application.Quit is called on every way out. Once the
		// loop has stopped, Frames runs nothing.
		Do("quit");
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count && PlayerLoop.isRunning; i++)
		{
			PlayerLoop.Frame();
		}
	}

	private static void Pointer(float x, float y, bool held, int frames)
	{
		Input.SetPointer(x, y, held);
		Frames(frames);
	}

	// Runs one command and returns what it prints.
	public static string Do(string line)
	{
		// RemoveEmptyEntries keeps runs of spaces from making empty words. An empty line gives no
		// words, so the command is "" and falls to the usage text.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// n is parallel to words, and n[0] stays 0. A word that is not a number parses to 0,
		// because TryParse writes 0 on failure.
		float[] n = new float[words.Length];
		for (int i = 1; i < words.Length; i++)
		{
			// The invariant culture makes "0.5" parse with a dot whatever the machine's locale is.
			float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
		}
		string command = words.Length > 0 ? words[0] : string.Empty;
		switch (command)
		{
			case "show":
				return Show();
			case "click":
				// Only a control that is active in the hierarchy can be clicked, the same test
				// Show uses, so anything listed by "show" is clickable.
				GameObject control = words.Length > 1 ? Control(words[1]) : null;
				if (control == null || !control.activeInHierarchy)
				{
					return "no visible control " + (words.Length > 1 ? words[1] : string.Empty);
				}
				Click(words[1], control);
				break;
			case "slider":
				// Sets the slider's value, then tells GameManager directly, the same way Click
				// calls the button handlers.
				GUIManager.instance.sliderTouchSpeed.GetComponent<Slider>().value = n[1];
				Scene.game.OnSliderPanSpeedUpdate();
				break;
			case "tap":
				// Up, down, up at the same point, one frame each, so the game sees a press and a
				// release.
				Pointer(n[1], n[2], false, 1);
				Pointer(n[1], n[2], true, 1);
				Pointer(n[1], n[2], false, 1);
				break;
			case "swipe":
				Pointer(n[1], n[2], false, 1);
				// Example: "swipe 100 200 100 500" sends held y values of 200, 230, ..., 500 (200
				// + 300 * i / 10) over 11 frames at x 100.
				for (int i = 0; i <= SWIPE_FRAMES; i++)
				{
					Pointer(n[1] + (n[3] - n[1]) * i / SWIPE_FRAMES, n[2] + (n[4] - n[2]) * i / SWIPE_FRAMES, true, 1);
				}
				Pointer(n[3], n[4], false, 1);
				break;
			case "scroll":
				Input.Scroll(n[1]);
				Frames(1);
				break;
			case "key":
				// Any key name other than "Space", including a missing one, presses Escape.
				Input.PressKey(words.Length > 1 && words[1] == "Space" ? KeyCode.Space : KeyCode.Escape);
				Frames(1);
				break;
			case "wait":
				// The frame count is ceil(seconds × targetFrameRate), using 60 when the rate is
				// unset (0 or less). For example, "wait 0.25" runs 15 frames. No settle frames
				// follow, and nothing is printed.
				Frames((int)Math.Ceiling(n[1] * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60)));
				return string.Empty;
			case "quit":
				// One frame after Quit lets the player loop see the request. "quit" is returned
				// either way.
				Application.Quit();
				Frames(1);
				return "quit";
			default:
				// An unknown or empty command runs no frames and only returns the usage text.
				return "commands: show, click NAME, slider V, tap X Y, swipe X1 Y1 X2 Y2, scroll D, key Escape|Space, wait SECONDS, quit";
		}
		Frames(SETTLE_FRAMES);
		// Returns "quit" when the frames of this command stopped the player loop, so the caller
		// prints it once.
		return PlayerLoop.isRunning ? string.Empty : "quit";
	}

	private static GameObject Control(string name)
	{
		// GetField with no binding flags finds only public fields. A field that is not a
		// GameObject, such as the static instance, gives null through "as".
		FieldInfo field = typeof(GUIManager).GetField(name);
		// buttonInfoNext and buttonBoard are not GUIManager fields; they are taken from Scene
		// instead.
		return name == "buttonInfoNext" ? Scene.buttonInfoNext : (name == "buttonBoard" ? Scene.buttonBoard : (field != null ? field.GetValue(GUIManager.instance) as GameObject : null));
	}

	// Wired as the scene wires the controls' events to GameManager.
	private static void Click(string name, GameObject control)
	{
		// The toggle is flipped before its action runs, so any read of isOn inside the action sees
		// the new state.
		Toggle toggle = control.GetComponent<Toggle>();
		if (toggle != null)
		{
			toggle.isOn = !toggle.isOn;
		}
		// The map is rebuilt on every click. A name not in it only flips a toggle, if it has one,
		// and calls nothing. buttonResultScreenNext and buttonResultScreenRetry are examples of
		// such names.
		Dictionary<string, Action> wiring = new Dictionary<string, Action>
		{
			{ "buttonPlay", Scene.game.TriggerActionPlay },
			{ "buttonGameMode", Scene.game.TriggerActionToggleMultiplayer },
			{ "buttonSettings", Scene.game.TriggerActionSettings },
			{ "buttonIGMSettings", Scene.game.TriggerActionSettings },
			{ "buttonSound", Scene.game.TriggerActionToggleSound },
			{ "buttonPause", Scene.game.TriggerIGMButtonPressed },
			{ "buttonIGMResume", Scene.game.TriggerActionResume },
			{ "buttonIGMRestart", Scene.game.TriggerRestartGame },
			{ "buttonResultScreenRestart", Scene.game.TriggerRestartGame },
			{ "buttonIGMMenu", Scene.game.GoToMainMenu },
			{ "buttonResultScreenMenu", Scene.game.GoToMainMenu },
			{ "buttonSettingsBack", Scene.game.TriggerBackButtonPressed },
			{ "buttonPickup", Scene.game.TriggerButtonPressedPickup },
			{ "buttonTips", Scene.game.TriggerToggleStartupTips },
			{ "buttonReverseDrag", Scene.game.TriggerToggleInvertedCamera },
			{ "buttonBoardRotation", Scene.game.TriggerToggleBoardRotation },
			{ "buttonInfoNext", Scene.game.TriggerButtonPressedTutorialNext },
			{ "buttonBoard", Scene.game.TriggerBoardButtonPressed }
		};
		Action action;
		if (wiring.TryGetValue(name, out action))
		{
			action();
		}
	}

	/// <summary>
	/// Lists each visible control on one line, then the HUD turn, the music, the camera, the
	/// selector, the swipe path and every piece.
	/// </summary>
	private static string Show()
	{
		StringBuilder screen = new StringBuilder();
		List<string> names = new List<string>();
		// DeclaredOnly instance fields leave out the static instance field. Any field that is not
		// a GameObject makes Control return null, so it is skipped.
		foreach (FieldInfo field in typeof(GUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			names.Add(field.Name);
		}
		names.Add("buttonInfoNext");
		names.Add("buttonBoard");
		foreach (string name in names)
		{
			GameObject control = Control(name);
			// hudGameplay is left out of the list; it shows below only as the "turned 180" line.
			if (control != null && control.activeInHierarchy && name != "hudGameplay")
			{
				Text text = control.GetComponent<Text>();
				Image image = control.GetComponent<Image>();
				Toggle toggle = control.GetComponent<Toggle>();
				Slider slider = control.GetComponent<Slider>();
				// Newlines in a text are written as "\n" so each control stays on one output line.
				screen.Append(name).Append(text != null ? " \"" + text.text.Replace("\n", "\\n") + "\"" : string.Empty)
					.Append(image != null && image.sprite != null ? " [" + image.sprite.name + "]" : string.Empty)
					.Append(toggle != null ? (toggle.isOn ? " [on]" : " [off]") : string.Empty)
					.Append(slider != null ? " " + slider.value.ToString(CultureInfo.InvariantCulture) : string.Empty).AppendLine();
			}
		}
		float hudTurn = GUIManager.instance.hudGameplay.transform.localEulerAngles.z;
		// Counts as turned within 1 degree of 180. For example, z = 179.5 prints the line, while z
		// = 0 prints nothing.
		screen.Append(Mathf.Abs(hudTurn - 180) < 1 ? "hudGameplay turned 180\n" : string.Empty);
		AudioSource music = SoundManager.instance.musicSource;
		screen.Append("music: " + (music.isPlaying ? music.clip.name : "none") + (SoundManager.instance.soundOn ? " (sound on)" : " (sound off)")).AppendLine();
		Camera camera = Camera.main;
		screen.Append("camera: " + camera.name + " fov " + camera.fieldOfView.ToString("F1", CultureInfo.InvariantCulture) + " at " + camera.transform.position).AppendLine();
		Selector selector = Scene.selector;
		screen.Append("selector: " + (selector.gameObject.activeSelf && selector.target != null ? "on " + selector.target.name : "none") + (selector.isLightBlinking ? ", blinking" : string.Empty)).AppendLine();
		screen.Append("swipe path: " + (Scene.swipePath.gameObject.activeSelf ? "drawn, " + Scene.swipePath.positions.Length + " points" : "not drawn")).AppendLine();
		foreach (Piece piece in Scene.pieces)
		{
			// The piece is projected with Camera.main; the cast to Vector2 drops the depth.
			Vector3 point = camera.WorldToScreenPoint(piece.transform.position);
			// A piece that is out of the game reads "out" before lying or standing is checked.
			string state = !piece.isPieceEnabled() ? "out" : (piece.isTouchingFloor ? "lies" : "stands");
			screen.Append(piece.name + (piece.isPlayer1 ? " player 1 " : " player 2 ") + piece.transform.position + " screen " + ((Vector2)point) + " " + state
				+ (piece == Scene.game.GetSelectedPiece() ? " selected" : string.Empty)).AppendLine();
		}
		// TrimEnd drops the last newline, because Main adds one itself.
		return screen.ToString().TrimEnd();
	}
}
