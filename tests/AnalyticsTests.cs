/*
 * Checks the analytics and ad calls the game writes to standard error, which GameTest captures in
 * log, over one run from start to quit.
 */
using Xunit;

public class AnalyticsTests : GameTest
{
	[Fact]
	public void EventsCarryTheirDataWithTheRealWinnerAndAdsAreAskedOnPlayAndRestart()
	{
		TipsOff();
		Do("click buttonPlay");
		// With every player 2 piece lying, player 1 wins at once, so the summary must name Human
		// as winner.
		Scene.pieces.FindAll(p => !p.isPlayer1).ForEach(Lay);
		// Result screen, restart, pause and resume, then pause and back to the menu, where Escape
		// quits and sends gameSession.
		Do("wait 0.5", "click buttonResultScreenRestart", "key Escape", "click buttonIGMResume", "key Escape", "click buttonIGMMenu", "key Escape");
		string text = log.ToString();
		int at = 0;
		// Entries are prefixes where times vary; isStartupTips is True at STARTUP but False at
		// PLAY because TipsOff ran in between.
		foreach (string line in new string[] {
			"Chartboost.setShouldPauseClickForConfirmation False",
			"Analytics.CustomEvent gameStart {time=",
			"Analytics.CustomEvent gameSetting {location=STARTUP, sound=True, isBoardRotation=True, isInvertedCamera=False, isStartupTips=True, touchSpeed=0.5}",
			"Chartboost.showInterstitial Default",
			"Analytics.CustomEvent matchStart {from=PLAY, match mode=Human VS CPU}",
			"Analytics.CustomEvent gameSetting {location=PLAY, sound=True, isBoardRotation=True, isInvertedCamera=False, isStartupTips=False, touchSpeed=0.5}",
			"Analytics.CustomEvent matchSummary {match session=",
			"turn=0, match mode=Human VS CPU , winner=Human}",
			"Analytics.CustomEvent kingDeath {player=True, selectedPiece=}",
			"Chartboost.showInterstitial Default",
			"Analytics.CustomEvent matchStart {from=RESTART, match mode=Human VS CPU}",
			"Analytics.CustomEvent gameSetting {location=RESUME,",
			"Analytics.CustomEvent gameSession {start=Launch, end=Quit, session=" })
		{
			// Searching from the previous match's position means the entries pass only in this
			// order.
			at = text.IndexOf(line, at);
			Assert.True(at >= 0, line);
		}
	}

	[Fact]
	public void NoInterstitialIsAskedWithAdsOff()
	{
		Restart(null, false);
		// Drops what the constructor's own start logged, so only this run's calls are checked.
		log.GetStringBuilder().Clear();
		Do("click buttonPlay", "key Escape", "click buttonIGMRestart");
		Assert.DoesNotContain("Chartboost", log.ToString());
	}
}
