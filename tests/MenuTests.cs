/*
 * Checks the main menu and the settings screen, and that choices are saved, so that Restart, which
 * keeps the same settings file, brings them back.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void StartShowsTheMainMenuAndPlaysTheTitleMusic()
	{
		string screen = Do();
		foreach (string item in new string[] { "imageBackground", "imageLogoGame", "imageLogoCompany", "buttonPlay", "buttonGameMode [spritePlayerVsAI]", "buttonSettings", "buttonSound [spriteSoundOn]", "music: musicTitle (sound on)" })
		{
			Assert.Contains(item, screen);
		}
		Assert.DoesNotContain("buttonPause", screen);
	}

	[Fact]
	public void GameModeCyclesAndComesBackAtTheNextStart()
	{
		// The mode cycles through three sprites: player vs CPU, player vs player, CPU vs CPU, then
		// back.
		Assert.Contains("buttonGameMode [spritePlayerVsPlayer]", Do("click buttonGameMode"));
		Assert.Contains("buttonGameMode [spriteAIVsAI]", Do("click buttonGameMode"));
		Assert.Contains("buttonGameMode [spritePlayerVsAI]", Do("click buttonGameMode"));
		// Leaves the mode at player vs player, which the next start must show.
		Do("click buttonGameMode");
		Restart();
		Assert.Contains("buttonGameMode [spritePlayerVsPlayer]", Do());
	}

	[Fact]
	public void SettingsAreKeptAndBackAndEscapeReturnToTheMenu()
	{
		// Defaults on a fresh settings file.
		string screen = Do("click buttonSettings");
		foreach (string item in new string[] { "buttonTips [on]", "buttonReverseDrag [off]", "buttonBoardRotation [on]", "sliderTouchSpeed 0.5", "buttonSettingsBack" })
		{
			Assert.Contains(item, screen);
		}
		Assert.DoesNotContain("buttonPlay", screen);
		// Flips all three switches and sets the slider to 0.8, then Back leads to the menu.
		Assert.Contains("buttonPlay", Do("click buttonTips", "click buttonReverseDrag", "click buttonBoardRotation", "slider 0.8", "click buttonSettingsBack"));
		Restart();
		screen = Do("click buttonSettings");
		foreach (string item in new string[] { "buttonTips [off]", "buttonReverseDrag [on]", "buttonBoardRotation [off]", "sliderTouchSpeed 0.8" })
		{
			Assert.Contains(item, screen);
		}
		Assert.Contains("buttonPlay", Do("key Escape"));
	}

	[Fact]
	public void SoundTurnsOffAndOnAndComesBackAtTheNextStart()
	{
		string screen = Do("click buttonSound");
		Assert.Contains("buttonSound [spriteSoundOff]", screen);
		// Turning sound off stops the title music; the setting survives the restart.
		Assert.Contains("music: none (sound off)", screen);
		Restart();
		Assert.Contains("music: none (sound off)", Do());
		screen = Do("click buttonSound");
		Assert.Contains("buttonSound [spriteSoundOn]", screen);
		Assert.Contains("music: musicTitle (sound on)", screen);
	}

	[Fact]
	public void EscapeOnTheMenuQuitsAndSendsTheSession()
	{
		// Escape on the menu answers quit, stops the loop and logs the session with a numeric
		// length.
		Assert.Equal("quit", Host.Do("key Escape"));
		Assert.False(PlayerLoop.isRunning);
		Assert.Matches(@"Analytics.CustomEvent gameSession \{start=Launch, end=Quit, session=[0-9.]+\}", log.ToString());
	}

	[Fact]
	public void TestPieceStartsStraightInPieceView()
	{
		Restart("White2");
		string screen = Do("wait 1.5");
		// White2 starts at x -3.75, z -6; the piece camera sits 2.5 above and 4.7 behind it.
		Assert.Contains("White2 player 1 (-3.75, 1.00, -6.00) screen (640.00, 650.64) stands selected", screen);
		Assert.Contains("camera: Camera - Piece fov 60.0 at (-3.75, 3.50, -10.70)", screen);
		Assert.Contains("selector: on White2", screen);
		Assert.DoesNotContain("buttonPlay", screen);
	}
}
