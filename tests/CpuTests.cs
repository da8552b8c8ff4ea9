/*
 * Plays the CPU side in whole matches through the host's commands, and drives AIManager directly
 * to check how it picks a pair of pieces and builds its swipe.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CpuTests : GameTest
{
	[Fact]
	public void CpuVsCpuMatchRunsToItsEndAndARestartRunsAgain()
	{
		// Two clicks move the mode from player vs CPU through player vs player to CPU vs CPU.
		Do("click buttonGameMode", "click buttonGameMode", "click buttonPlay");
		Assert.Contains("textResultScreenTitle \"CPU wins!\"", WaitFor("textResultScreenTitle", 400));
		string screen = Do("click buttonResultScreenRestart", "wait 30");
		Assert.DoesNotContain("textResultScreenTitle", screen);
		Assert.Contains("matchStart {from=RESTART, match mode=CPU VS CPU}", log.ToString());
		// At least one piece is off its starting spot (height 1, z -6 for player 1, 6 for player
		// 2), so the CPU played again after the restart.
		Assert.Contains(Scene.pieces, p => p.transform.position != new Vector3(p.transform.position.x, 1, p.isPlayer1 ? -6 : 6));
	}

	[Fact]
	public void CpuTurnAimsDrawsItsSwipeFlicksAndHandsBackToPlayer1()
	{
		TipsOff();
		Do("click buttonPlay", "wait 1");
		Select("White1");
		Do("swipe 640 360 640 420");
		string screen = WaitFor("textPlayerIndicator \"CPU\"", 10);
		bool drawn = false;
		// Polls up to 300 steps of 0.1 s while the CPU holds the turn, noting whether any frame
		// showed the drawn swipe with Black1 selected.
		for (int i = 0; i < 300 && screen.Contains("\"CPU\""); i++)
		{
			drawn |= screen.Contains("swipe path: drawn") && screen.Contains("Black1 player 2 (-5.25, 1.00, 6.00) screen (640.00, 358.81) stands selected");
			screen = Do("wait 0.1");
		}
		Assert.True(drawn);
		Assert.Contains("textPlayerIndicator \"Player 1\"", screen);
		// Black1 starts at z 6, so z below 5 shows its flick carried it toward player 1.
		Assert.True(Piece("Black1").transform.position.z < 5);
	}

	[Fact]
	public void CpuPicksUpItsLyingPieceAndTheTurnPasses()
	{
		TipsOff();
		Do("click buttonPlay", "wait 1");
		// Black1 lies before the CPU's turn, so the CPU stands it back at its start instead of
		// flicking.
		Lay(Piece("Black1"));
		Select("White1");
		Flick(60);
		Assert.Contains("textPlayerIndicator \"Player 1\"", WaitFor("textPlayerIndicator \"Player 1\"", 30));
		Assert.Contains("Black1 player 2 (-5.25, 1.00, 6.00)", Do());
		Assert.False(Piece("Black1").isTouchingFloor);
	}

	[Fact]
	public void ChooserTakesTheClosestPairOfItsEnabledPiecesAndTheOtherSidesUsableOnes()
	{
		AIManager ai = new GameObject("AI", typeof(AIManager)).GetComponent<AIManager>();
		ai.initAI(Scene.pieces.FindAll(p => !p.isPlayer1), Scene.pieces.FindAll(p => p.isPlayer1), false, Camera.main);
		// Pieces sit 1.5 apart in x, so White6 at z 4 is 2 from Black6 at (2.25, 1, 6) and White3
		// at z 3 is 3 from Black3; every other pair is about 12 apart.
		Piece("White3").transform.position = new Vector3(-2.25f, 1, 3);
		Piece("White6").transform.position = new Vector3(2.25f, 1, 4);
		Assert.False(ai.isThinkingDone());
		ai.AIStartTurn();
		Assert.True(ai.isThinkingDone());
		Assert.Same(Piece("Black6"), ai.getSelectedPiece());
		Assert.Same(Piece("White6"), ai.getTargetPiece());
		// With White6 unusable the next closest pair is Black3 and White3, chosen even though
		// Black3 now lies.
		Piece("White6").isUsable = false;
		Lay(Piece("Black3"));
		ai.AIStartTurn();
		Assert.Same(Piece("Black3"), ai.getSelectedPiece());
		Assert.Same(Piece("White3"), ai.getTargetPiece());
		// Disabling the chosen piece makes the AI pick another while thinking stays done.
		Piece("Black3").DisablePiece();
		Assert.True(ai.isThinkingDone());
		Assert.NotSame(Piece("Black3"), ai.getSelectedPiece());
		ai.AIEndTurn();
		Assert.False(ai.isThinkingDone());
	}

	[Fact]
	public void SwipeIsReadyOnceSelectedAndGoesUpOrDownWithinTheScreen()
	{
		AIManager ai = new GameObject("AI", typeof(AIManager)).GetComponent<AIManager>();
		ai.initAI(new List<Piece> { Piece("Black1") }, new List<Piece> { Piece("White1") }, false, Camera.main);
		ai.AIStartTurn();
		// Before doSelectPiece the AI is in its swipe state but the swipe isn't ready.
		ai.doSwipe(false);
		Assert.True(ai.isSwipeState());
		Assert.False(ai.isSwipeReady());
		ai.doSelectPiece();
		ai.doSwipe(false);
		Assert.True(ai.isSwipeReady());
		Assert.Equal(Camera.main.WorldToScreenPoint(Piece("Black1").transform.position).x, ai.getSwipeStart().x);
		Assert.True(ai.getSwipeEnd().y > ai.getSwipeStart().y);
		Assert.InRange(ai.getSwipeSpeed(), 0.01f, 1f);
		Assert.True(ai.getPiecePoint() > 0);
		Assert.True(AIManager.GetRandomSwipeEndPosition(new Vector3(100, 300, 0), true).y < 300);
		// From y 710 the upward end is held at 720.
		Assert.Equal(720, AIManager.GetRandomSwipeEndPosition(new Vector3(100, 710, 0), false).y);
	}
}
