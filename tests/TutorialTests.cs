/*
 * Walks the first player-vs-CPU match on a fresh settings file, where tips are on, through each
 * tip and the input each one waits for.
 */
using Xunit;

public class TutorialTests : GameTest
{
	[Fact]
	public void FirstHumanVsCpuMatchWalksThroughTheTips()
	{
		string screen = Do("click buttonPlay");
		Assert.Contains("textInfoTitle \"Knock down every opponent piece\\nto win\"", screen);
		// While a tip panel is open, taps select nothing.
		Assert.DoesNotContain("selected", Do(Tap("White1")));
		screen = Do("click buttonInfoNext");
		Assert.Contains("textInformation \"Tap a piece to play!\"", screen);
		Assert.Contains("selector: on White4, blinking", screen);
		// At this step only the blinking White4 may be chosen.
		Assert.DoesNotContain("selected", Do(Tap("White1")));
		Assert.Contains("textInformation \"Drag sideways to aim!\"", Select("White4"));
		Assert.DoesNotContain("swipeVector", log.ToString());
		Assert.Contains("textInformation \"Swipe piece to flick!\"", Do("swipe 600 360 700 362"));
		// A 100-pixel flick ends the aiming steps; the CPU's turn waits behind the congratulations
		// panel until Next.
		screen = Flick(100);
		Assert.Contains("textInfoHeader \"Your first Flick\"", screen);
		Assert.Contains("textInfoTitle \"Congrats!\"", screen);
		Assert.Contains("textInfoBody \"Remember: longer the swipe stronger the Flick!\"", screen);
		Assert.DoesNotContain("\"CPU\"", screen);
		Assert.Contains("textPlayerIndicator \"CPU\"", Do("click buttonInfoNext"));
		// Waits up to 60 s for the CPU's turn to end.
		WaitFor("\"Player 1\"", 60);
		Assert.Contains("textInformation \"Pinch to zoom!\"", Do("wait 0.1"));
		// Pausing and resuming keeps the zoom tip.
		Assert.Contains("textPlayerIndicator \"Player 1\"", Do("key Escape", "click buttonIGMResume"));
		Assert.Contains("textInformation \"Pinch to zoom!\"", Do("scroll 1"));
		// Each camera tip moves on 0.6 s after its gesture; the double tap ends the tips.
		Assert.Contains("textInformation \"Drag to move around!\"", Do("wait 0.6"));
		Assert.Contains("textInformation \"Drag to move around!\"", Do("swipe 300 300 600 300"));
		Assert.Contains("textInformation \"Double-tap to reset!\"", Do("wait 0.6"));
		Assert.DoesNotContain("textInformation", Do("tap 640 60", "tap 640 60"));
		Assert.Contains("White1 player 1", Select("White1"));
		Assert.Contains("stands selected", Do());
	}

	[Fact]
	public void NoTipsWithTipsOffOrInHumanVsHuman()
	{
		TipsOff();
		Assert.DoesNotContain("hudInfo", Do("click buttonPlay"));
		Restart();
		// Tips were saved off, so clicking Tips turns them on again before a player-vs-player
		// match, which still shows none.
		string screen = Do("click buttonSettings", "click buttonTips", "click buttonSettingsBack", "click buttonGameMode", "click buttonPlay");
		Assert.DoesNotContain("hudInfo", screen);
		Assert.DoesNotContain("textInformation", screen);
	}
}
