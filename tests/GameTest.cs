using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the start's scene afresh, with saved settings of its own, through the start's commands.
public abstract class GameTest : IDisposable
{
	private readonly string prefs = Path.GetTempFileName();
	private readonly TextWriter error = Console.Error;
	protected readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		Console.SetError(log);
		Restart();
	}

	public void Dispose()
	{
		Console.SetError(error);
		File.Delete(prefs);
	}

	// As the program's next start: a new scene, the same saved settings.
	protected void Restart(string testPiece = null, bool ads = true)
	{
		PlayerLoop.Reset();
		UnityEngine.Random.InitState(7);
		GameManager.instance = null;
		PlayerPrefs.path = prefs;
		Scene.Build(testPiece);
		Scene.game.EnableADS = ads;
		Host.Do("wait 0.2");
	}

	// Runs the commands, then returns the screen as `show` prints it.
	protected static string Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Host.Do(command);
		}
		return Host.Do("show");
	}

	// Waits, a tenth of a second at a time, until the screen shows the text.
	protected static string WaitFor(string text, float seconds)
	{
		string screen = Do();
		for (float waited = 0; !screen.Contains(text) && waited < seconds; waited += 0.1f)
		{
			screen = Do("wait 0.1");
		}
		return screen;
	}

	protected static Piece Piece(string name)
	{
		return Scene.pieces.Find(p => p.name == name);
	}

	protected static string Tap(string name)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(Piece(name).transform.position);
		return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y);
	}

	// From board view, then until the camera is on the piece.
	protected static string Select(string name)
	{
		return Do(Tap(name), "wait 1.5");
	}

	// A swipe up of that many pixels from the selected piece, then until all rests.
	protected static string Flick(int length)
	{
		return Do("swipe 640 360 640 " + (360 + length), "wait 8");
	}

	protected static void Lay(Piece piece)
	{
		piece.transform.rotation = Quaternion.Euler(90, 0, 0);
	}

	protected static string HumanVsHuman()
	{
		return Do("click buttonGameMode", "click buttonPlay", "wait 1");
	}

	protected static string TipsOff()
	{
		return Do("click buttonSettings", "click buttonTips", "click buttonSettingsBack");
	}
}
