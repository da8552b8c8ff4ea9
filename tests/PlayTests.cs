/*
 * Plays mostly human-vs-human matches through the host's commands, checking the board and piece
 * cameras, selection, flicks and their hits, pickup, wins, the pause menu, the board-rotation
 * setting and the explosion key.
 */
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// The sound manager's effects source; its oneShots record each clip played.
	/// </summary>
	private static AudioSource Sfx()
	{
		return SoundManager.instance.sfxSource;
	}

	[Fact]
	public void PlayStartsInBoardViewNamingTheSideToMove()
	{
		string screen = HumanVsHuman();
		Assert.Contains("textPlayerIndicator \"Player 1\"", screen);
		// Board view is the piece camera at fov 90; piece view narrows it to 60.
		Assert.Contains("camera: Camera - Piece fov 90.0", screen);
		Assert.Contains("music: music_ingame1 (sound on)", screen);
		Assert.DoesNotContain("buttonPlay", screen);
	}

	[Fact]
	public void BoardCameraZoomsPansWithinItsLimitsAndResetsOnADoubleTap()
	{
		HumanVsHuman();
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;
		Do("scroll 2");
		Assert.True(camera.position.y < start.y);
		Assert.Equal(60 + 30 * (start.y - 4) / 9, Camera.main.fieldOfView, 3);
		// A second identical pan leaves x unchanged, so the first already reached the pan limit.
		Do("swipe 100 300 1200 300");
		float panned = camera.position.x;
		Do("swipe 100 300 1200 300");
		Assert.True(panned < start.x - 1);
		Assert.Equal(panned, camera.position.x, 3);
		// Two taps at the same spot count as a double tap, putting the camera back at its start
		// with fov 90.
		Do("tap 640 60", "tap 640 60");
		Assert.Equal(start, camera.position);
		Assert.Equal(90, Camera.main.fieldOfView);
	}

	[Fact]
	public void TappingAnOwnPieceOpensPieceViewAndAnotherSwitches()
	{
		HumanVsHuman();
		// On player 1's turn a player 2 piece can't be selected.
		Assert.DoesNotContain("selected", Do(Tap("Black4")));
		string screen = Select("White4");
		// Piece view centres the selected piece at screen x 640.
		Assert.Contains("White4 player 1 (-0.75, 1.00, -6.00) screen (640.00, 358.81) stands selected", screen);
		Assert.Contains("selector: on White4", screen);
		Assert.Contains("buttonPause", screen);
		Assert.Contains("camera: Camera - Piece fov 60.0", screen);
		Assert.Contains("White5 player 1 (0.75, 1.00, -6.00) screen (640.00, 358.81) stands selected", Select("White5"));
	}

	[Fact]
	public void SidewaysDragTurnsTheCameraAndReverseDragTurnsItTheOtherWay()
	{
		HumanVsHuman();
		Select("White4");
		// Dragging 400 pixels right moves the camera right of White4's x of -0.75.
		Do("swipe 400 360 800 362");
		Assert.True(Camera.main.transform.position.x > -0.5f);
		// Swipes down to board view, then turns reverse drag on through the pause menu's settings.
		Do("swipe 640 600 640 200", "key Escape", "click buttonIGMSettings", "click buttonReverseDrag", "click buttonSettingsBack", "click buttonIGMResume");
		Select("White4");
		Do("swipe 400 360 800 362");
		Assert.True(Camera.main.transform.position.x < -1f);
	}

	[Fact]
	public void ALongerFlickSendsThePieceFurtherAndTheTurnPasses()
	{
		HumanVsHuman();
		Select("White1");
		string screen = Flick(60);
		// Distance White1 travelled from its start at z -6.
		float shortFlick = Piece("White1").transform.position.z + 6;
		Assert.Contains("textPlayerIndicator \"Player 2\"", screen);
		Assert.Contains("camera: Camera - Piece fov 90.0", screen);
		Assert.DoesNotContain("selected", screen);
		Select("Black8");
		Assert.Contains("textPlayerIndicator \"Player 1\"", Flick(100));
		// Black8 starts at z 6 and goes toward lower z; the 100-pixel flick must carry it over a
		// unit further than the 60-pixel one.
		Assert.True(6 - Piece("Black8").transform.position.z > shortFlick + 1);
	}

	[Fact]
	public void AStruckPieceLiesUnusableOrIsKnockedOffWithItsSound()
	{
		HumanVsHuman();
		Select("White4");
		// White4 and Black4 share x -0.75, so a 145-pixel flick straight up hits Black4, which
		// then lies, can't be used and takes the death material.
		Flick(145);
		Piece black4 = Piece("Black4");
		Assert.True(black4.isTouchingFloor);
		Assert.False(black4.isUsable);
		Assert.Equal(Scene.game.materialPieceDeath, black4.GetComponent<Renderer>().material);
		Select("Black5");
		// Black5 faces White5 at x 0.75; a 170-pixel flick knocks White5 off the board, below y
		// -2, disables it and plays the suck sound.
		Flick(170);
		Assert.Contains("White5 player 1 (0.75, -2.", Do());
		Assert.False(Piece("White5").isPieceEnabled());
		Assert.Contains(Scene.game.sfxCosmosSuck, Sfx().oneShots);
	}

	[Fact]
	public void SwipeDownOrTheBoardButtonReturnsToBoardView()
	{
		HumanVsHuman();
		Select("White4");
		string screen = Do("swipe 640 600 640 200");
		Assert.Contains("camera: Camera - Piece fov 90.0", screen);
		Assert.DoesNotContain("selected", screen);
		Select("White4");
		Assert.DoesNotContain("selected", Do("click buttonBoard"));
	}

	[Fact]
	public void PickupStandsALyingPieceAndPassesTheTurnOnALaterTurn()
	{
		HumanVsHuman();
		Select("White1");
		Flick(60);
		// Laid on player 2's turn, so selecting Black8 offers the pickup button.
		Lay(Piece("Black8"));
		string screen = Select("Black8");
		Assert.Contains("buttonPickup", screen);
		screen = Do("click buttonPickup", "wait 1");
		Assert.Contains("Black8 player 2 (5.25, 1.00, 6.00)", screen);
		Assert.Contains("stands selected", screen);
		// Pickup stands the piece at its start and keeps it selected; the turn passes only 0.6 s
		// later.
		Assert.Contains("textPlayerIndicator \"Player 2\"", screen);
		Assert.Contains("textPlayerIndicator \"Player 1\"", Do("wait 0.6"));
		Assert.True(Piece("Black8").isUsable);
	}

	[Fact]
	public void ASelectedPieceThatFallsOffBeforeItsFlickEndsTheTurn()
	{
		HumanVsHuman();
		Select("White1");
		Flick(60);
		Select("Black8");
		// A sideways impulse pushes Black8 off the board before any flick; the turn still passes
		// and the piece is disabled.
		Piece("Black8").GetComponent<Rigidbody>().AddForceAtPosition(new Vector3(8, 0, 0), Vector3.zero, ForceMode.Impulse);
		Assert.Contains("textPlayerIndicator \"Player 1\"", Do("wait 3"));
		Assert.False(Piece("Black8").isPieceEnabled());
	}

	[Fact]
	public void WhenPlayer2HasNoUsablePieceTheResultScreenShowsPlayer1AndItsButtonsWork()
	{
		HumanVsHuman();
		Scene.pieces.FindAll(p => !p.isPlayer1).ForEach(Lay);
		string screen = Do("wait 0.5");
		Assert.Contains("textResultScreenTitle \"Player 1 wins!\"", screen);
		Assert.Contains("imagePlayerIndicatorResultScreen [spritePlayer1]", screen);
		Assert.Contains("music: music_win", screen);
		Assert.Contains("buttonResultScreenMenu", screen);
		screen = Do("click buttonResultScreenRestart");
		Assert.Contains("textPlayerIndicator \"Player 1\"", screen);
		// Restart stands every piece again.
		Assert.DoesNotContain("lies", screen);
		Scene.pieces.FindAll(p => !p.isPlayer1).ForEach(Lay);
		Assert.Contains("buttonPlay", Do("wait 0.5", "click buttonResultScreenMenu"));
	}

	[Fact]
	public void WhenPlayer1HasNoUsablePieceTheCpuWinsToTheLosingMusic()
	{
		// Tips are on by default and would open the first player-vs-CPU match with the tutorial.
		TipsOff();
		Do("click buttonPlay");
		Scene.pieces.FindAll(p => p.isPlayer1).ForEach(Lay);
		string screen = Do("wait 0.5");
		Assert.Contains("textResultScreenTitle \"CPU wins!\"", screen);
		Assert.Contains("imagePlayerIndicatorResultScreen [spritePlayer2]", screen);
		Assert.Contains("music: music_lose", screen);
		Assert.Contains("winner=CPU}", log.ToString());
	}

	[Fact]
	public void PauseMenuResumesRestartsOpensSettingsAndLeavesForTheMenu()
	{
		HumanVsHuman();
		Select("White4");
		string screen = Do("click buttonPause");
		foreach (string item in new string[] { "buttonIGMResume", "buttonIGMRestart", "buttonIGMMenu", "buttonIGMSettings", "buttonSound" })
		{
			Assert.Contains(item, screen);
		}
		Assert.Contains("buttonTips", Do("click buttonIGMSettings"));
		Assert.Contains("buttonIGMResume", Do("click buttonSettingsBack"));
		Assert.Contains("stands selected", Do("click buttonIGMResume"));
		Flick(60);
		// Restart from the pause menu puts the flicked White4 back at its start.
		screen = Do("key Escape", "click buttonIGMRestart");
		Assert.Contains("White4 player 1 (-0.75, 1.00, -6.00)", screen);
		Assert.Contains("textPlayerIndicator \"Player 1\"", screen);
		// Escape opens the pause menu and the last Escape resumes to piece view.
		Assert.Contains("camera: Camera - Piece", Do("key Escape", "click buttonIGMSettings", "click buttonSettingsBack", "key Escape"));
		Assert.Contains("buttonPlay", Do("key Escape", "click buttonIGMMenu"));
	}

	[Fact]
	public void WithBoardRotationOffPlayer2SeesTheHudTurnedAndSwipesMirrored()
	{
		// With board rotation off, player 2's turn turns the HUD 180 degrees instead.
		Do("click buttonSettings", "click buttonBoardRotation", "click buttonSettingsBack");
		HumanVsHuman();
		Select("White1");
		Assert.Contains("hudGameplay turned 180", Flick(60));
		Select("Black8");
		// Player 2's view is mirrored, so a 100-pixel swipe down flicks Black8 toward lower z, and
		// the HUD turns back for player 1.
		Assert.DoesNotContain("hudGameplay turned", Do("swipe 640 360 640 260", "wait 8"));
		Assert.True(Piece("Black8").transform.position.z < 5);
		Select("White1");
		Flick(60);
		// Leaving for the menu, a result screen and a restart each clear the turned HUD, checked
		// at each point.
		Assert.DoesNotContain("hudGameplay turned", Do("key Escape", "click buttonIGMMenu"));
		Do("click buttonPlay", "wait 1");
		Select("White1");
		Assert.Contains("hudGameplay turned 180", Flick(60));
		Scene.pieces.FindAll(p => p.isPlayer1).ForEach(Lay);
		string screen = Do("wait 0.5");
		Assert.Contains("textResultScreenTitle \"Player 2 wins!\"", screen);
		Assert.DoesNotContain("hudGameplay turned", screen);
		Assert.DoesNotContain("hudGameplay turned", Do("click buttonResultScreenRestart", "wait 1"));
		Select("White1");
		Flick(60);
		Scene.pieces.FindAll(p => p.isPlayer1).ForEach(Lay);
		Assert.DoesNotContain("hudGameplay turned", Do("wait 0.5", "click buttonResultScreenMenu"));
	}

	[Fact]
	public void SpaceInPieceViewBlowsUpRoundTheSelectedPiece()
	{
		HumanVsHuman();
		Select("White4");
		// White3 and White5, beside White4, are pushed outward; Black1, across the board, stays at
		// its start.
		Do("key Space", "wait 2");
		Assert.True(Piece("White3").transform.position.x < -3);
		Assert.True(Piece("White5").transform.position.x > 1.5f);
		Assert.Equal(new Vector3(-5.25f, 1, 6), Piece("Black1").transform.position);
		Assert.Contains(Scene.game.sfxExplosion, Sfx().oneShots);
	}
}
