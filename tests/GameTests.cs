/*
 * xUnit tests that play the whole game in the same built scene as the console host. Each test
 * starts from an empty settings file, clicks buttons by command name, raises touch events at board
 * coordinates and advances frames. It then checks the bricks per column, the labels, popups and
 * saved settings. Board stops the feeding and paints a two-type checkerboard, so only the cells a
 * test sets with Set can match. Restart rebuilds the scene over the same settings file, which is
 * how the tests check what survives a new run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// One class, so the tests never run in parallel: the game keeps static state.
public class GameTests {
	/// <summary>
	/// The file is shared by all tests. The constructor deletes it, and xUnit makes a new instance
	/// for each test, so each one starts with no saved settings.
	/// </summary>
	static readonly string prefs=Path.Combine(Path.GetTempPath(), "brick-tests-playerprefs.txt");

	public GameTests() {
		File.Delete(prefs);
		Restart();
	}

	// A new run of the program on the settings the last one saved.
	static void Restart() {
		Scene.Build(prefs);
		Engine.Frame();
	}

	static void Click(string button) {
		Assert.True(Scene.Click(button));
		Engine.Frame();
	}

	// Starts a round from the menu and waits until play starts at 6 s.
	static PlayController Play(string button) {
		Click(button);
		// Play starts at 6 s. The extra 0.1 s is five frames of margin.
		Engine.Run(6.1f);
		return Scene.Controller();
	}

	// Stops the feeding and gives the bricks two colours in a checkerboard, so that only what a
	// test sets can match.
	static PlayController Board(string button) {
		PlayController game=Play(button);
		for(int c=0;c<8;c++) {
			game.listCol[c].cancelInvoke();
			for(int r=0;r<4;r++) {
				// Types 4 and 5 alternate along both rows and columns: column 0 gets 4,5,4,5 and
				// column 1 gets 5,4,5,4, so no two neighbours share a type.
				game.listCol[c].listBrick[r].data.type=4+(c+r)%2;
			}
		}
		return game;
	}

	static void Set(PlayController game, int type, params int[] cells) {
		for(int i=0;i<cells.Length;i+=2) {
			// The cells come as column,row pairs: Set(game, 0, 0, 2, 0, 3) gives type 0 to rows 2
			// and 3 of column 0.
			game.listCol[cells[i]].listBrick[cells[i+1]].data.type=type;
		}
	}

	static Gesture Finger(int col, float y) {
		// col*9+4.5 is a column's centre, as Scene places the columns; column 3 gives 31.5.
		return new Gesture { position=new Vector2(col*9+4.5f, y) };
	}

	// Touches the bottom brick of a column and lifts the finger over another.
	static void Throw(PlayController game, int from, int to) {
		List<BrickScripts> bricks=game.listCol[from].listBrick;
		// One unit below the bottom brick's position is taken as a point on that brick.
		float y=bricks[bricks.Count-1].transform.position.y-1;
		EasyTouch.On_TouchStart(Finger(from, y));
		Engine.Frame();
		EasyTouch.On_TouchUp(Finger(to, y));
		Engine.Frame();
	}

	static int Count(PlayController game, int col) {
		return game.listCol[col].listBrick.Count;
	}

	static ProgressScript Hud() {
		return GameObject.Find("Progress").GetComponent<ProgressScript>();
	}

	static string Popup() {
		GameObject popup=GameObject.Find("Popup");
		if(popup==null) {
			return null;
		}
		ConfirmPopup confirm=popup.GetComponent<ConfirmPopup>();
		return confirm.title.text+" / "+confirm.yesLabel.text;
	}

	static string Banner() {
		return GameObject.Find("StartLevel").GetComponent<UILabel>().text;
	}

	[Fact]
	public void LevelModeStartsAtTheSavedLevelAndFeedsByPushMode() {
		PlayerPrefs.SetInt("Level", 6);
		Restart();
		Click("level");
		Assert.Equal("Level 6", Banner());
		Engine.Run(6.1f);
		PlayController game=Scene.Controller();
		Assert.Null(GameObject.Find("StartLevel"));
		Assert.Equal(4, Count(game, 0));
		// This is 7.2 s in all, 1.2 s after play starts. Only even columns have been fed yet; the
		// 2.5 s below reaches 3.7 s and feeds the odd ones.
		Engine.Run(1.1f);
		// Push mode 1: even columns are fed from 1 s after the start, odd ones from 3.5 s.
		Assert.Equal(5, Count(game, 0));
		Assert.Equal(4, Count(game, 1));
		Engine.Run(2.5f);
		Assert.Equal(5, Count(game, 1));
	}

	[Fact]
	public void TimeModeShows90AndCountsDownOncePlayStarts() {
		Click("time");
		Assert.Equal("Start", Banner());
		Engine.Frame();
		Assert.Equal("90", Hud().target.text);
		Engine.Run(16);
		// Play starts at 6 s, so about 10 s have been counted off the 90.
		Assert.InRange(Level.GetInstance().time, 79.5f, 80.5f);
		Assert.Equal(((int)Level.GetInstance().time).ToString(), Hud().target.text);
	}

	[Fact]
	public void ARunOfBricksIsThrownToAnotherColumn() {
		PlayController game=Board("level");
		Set(game, 0, 0, 2, 0, 3);
		Throw(game, 0, 3);
		Assert.Empty(game.pickUpList);
		Assert.Equal(2, Count(game, 0));
		Assert.Equal(6, Count(game, 3));
		Assert.Equal(0, game.listCol[3].listBrick[5].data.type);
		Engine.Run(0.5f);
		// 123.8 is the column's 128 less the BrickList offset of 4.2. Each row lies 7.2 lower, so
		// row 5 sits at 87.8 once 0.5 s have passed.
		Assert.Equal(123.8f-5*7.2f, game.listCol[3].listBrick[5].transform.position.y, 3);
	}

	[Fact]
	public void FourClearAndScoreAtTheRisingMultiplierWhichFallsBackAfter5s() {
		PlayController game=Board("level");
		// The thrown type-0 brick lands under rows 1 to 3 of column 1, making four. Column 1 then
		// goes from 4+1 to 1.
		Set(game, 0, 0, 3, 1, 1, 1, 2, 1, 3);
		Set(game, 1, 6, 3, 5, 1, 5, 2, 5, 3);
		Throw(game, 0, 1);
		Engine.Run(1);
		Assert.Equal(1, Count(game, 1));
		// The level 1 target of 80 drops by the four plain bricks cleared.
		Assert.Equal(76, Level.GetInstance().targetBrick);
		Assert.Equal("Score: 4", Hud().score.text);
		Assert.Equal("x2", Hud().text.text);
		Throw(game, 6, 5);
		Engine.Run(1);
		// The second clear of four scores at x2: 4 + 4*2 = 12.
		Assert.Equal("Score: 12", Hud().score.text);
		Assert.Equal("x3", Hud().text.text);
		// Five seconds with no clear drop the multiplier back to 1 and hide its label.
		Engine.Run(5);
		Assert.Equal(1, Level.bonus);
		Assert.False(Hud().text.gameObject.activeSelf);
	}

	[Fact]
	public void SpecialBricksChainAndOnlyPlainOnesLowerTheTarget() {
		PlayController game=Board("level");
		Set(game, Brick.BOOM, 0, 3, 2, 3);
		Set(game, Brick.ACROSS, 3, 3);
		Set(game, Brick.CROSS, 3, 1);
		// The thrown bomb lands under column 1 and reaches the bomb in column 2, whose blast fires
		// the column lightning in column 3, which fires the row lightning of row 1.
		Throw(game, 0, 1);
		Engine.Run(1.5f);
		Assert.Equal(new int[] {2, 1, 1, 0, 3, 3, 3, 3}, System.Array.ConvertAll(game.listCol, col => col.listBrick.Count));
		// Twelve plain bricks are removed in the chain, and only they lower the target.
		Assert.Equal(80-12, Level.GetInstance().targetBrick);
	}

	[Fact]
	public void ALevelIsWonWhenTheTargetIsClearedAndItsButtonStartsTheNext() {
		PlayController game=Board("level");
		// A target of 4 makes the single clear of four win the level.
		Level.GetInstance().targetBrick=4;
		Set(game, 0, 0, 3, 1, 1, 1, 2, 1, 3);
		Throw(game, 0, 1);
		Engine.Run(1);
		Assert.Equal("Mission Completed / Level 2", Popup());
		Assert.Equal(2, PlayerPrefs.GetInt("Level", 0));
		Click("yes");
		Assert.Null(Popup());
		Assert.Equal(2, Level.GetInstance().levelNumber);
		Assert.Equal("Level 2", Banner());
	}

	[Fact]
	public void AColumnAtTheBottomLosesAndReplayRestartsTheLevel() {
		Play("level");
		// Without moves no column reaches the end mark by 26 s, but one has by 36 s.
		Engine.Run(26);
		Assert.Null(Popup());
		Engine.Run(10);
		Assert.Equal("You lose! / Replay", Popup());
		Assert.Contains("fail", Engine.played);
		Click("yes");
		Assert.Equal(1, Level.GetInstance().levelNumber);
		Assert.Equal(Level.IDLE, Level.GetInstance().state);
		// Replay rebuilds the board, so column 7 is back to its starting four bricks.
		Assert.Equal(4, Count(Scene.Controller(), 7));
	}

	[Fact]
	public void TimeUpSavesTheBestTimeScoreAndReplayRestartsTimeMode() {
		PlayController game=Board("time");
		Level.score=7;
		// Board already ran 6.1 s, so 89.5 s more stays just short of the 90 s clock, and the next
		// second crosses it.
		Engine.Run(89.5f);
		Assert.Null(Popup());
		Engine.Run(1);
		Assert.Equal("Time up! / Replay", Popup());
		Assert.Equal(7, PlayerPrefs.GetInt("ScoreTime", 0));
		Click("yes");
		Assert.Equal(Level.TIME_MODE, Level.mode);
		Assert.Equal("90", Hud().target.text);
		Assert.Equal("High score: 7", Hud().highscore.text);
	}

	[Fact]
	public void EscapePausesTheGameAndContinueResumesIt() {
		PlayController game=Play("level");
		Input.keys.Add(KeyCode.Escape);
		Engine.Frame();
		Input.keys.Clear();
		Assert.Equal("Pause / Continue", Popup());
		// While paused, two seconds pass with no brick fed.
		Engine.Run(2);
		Assert.Equal(4, Count(game, 0));
		EasyTouch.On_TouchStart(Finger(0, game.listCol[0].listBrick[3].transform.position.y-1));
		Assert.Empty(game.pickUpList);
		Click("yes");
		Assert.Null(Popup());
		Engine.Run(1);
		Assert.Equal(5, Count(game, 0));
	}

	[Fact]
	public void APopupsSecondButtonGoesBackToTheMenu() {
		Play("level");
		Input.keys.Add(KeyCode.Escape);
		Engine.Frame();
		Click("no");
		Assert.NotNull(GameObject.Find("Menu"));
		Assert.Null(GameObject.Find("Game"));
		Assert.Null(GameObject.Find("PanelGame"));
		// The game frames are timed by timeScale, so a pause left on would freeze the next round.
		Assert.Equal(1f, Time.timeScale);
		// -80 is where the built scene puts the camera; starting play moves it to 0.
		Assert.Equal(-80f, GameObject.Find("tk2dCamera").transform.position.x);
	}

	[Fact]
	public void TheSoundButtonTurnsTheMusicOffAndTheSettingIsAppliedAtTheNextStart() {
		Click("sound");
		Restart();
		GameObject sound=GameObject.Find("Sound");
		Assert.Equal("Sound Off", sound.GetComponent<UISprite>().spriteName);
		Assert.False(sound.GetComponent<AudioSource>().isPlaying);
		Click("sound");
		Assert.Equal("Sound On", sound.GetComponent<UISprite>().spriteName);
		Assert.True(sound.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TheReachedLevelAndBestScoreSurviveARestart() {
		Play("level");
		Level.score=30;
		// A target of 0 wins on the next frame, which saves level 2 and the best score of 30
		// before the restart.
		Level.GetInstance().targetBrick=0;
		Engine.Frame();
		Restart();
		Click("level");
		Assert.Equal(2, Level.GetInstance().levelNumber);
		Engine.Frame();
		Assert.Equal("High score: 30", Hud().highscore.text);
	}

	[Theory]
	[InlineData(5, 3, 1, 160)]
	[InlineData(6, 4, 1, 80)]
	[InlineData(10, 4, 2, 160)]
	[InlineData(15, 4, 0, 260)]
	[InlineData(16, 5, 0, 130)]
	[InlineData(31, 6, 0, 80)]
	[InlineData(51, 8, 1, 80)]
	[InlineData(76, 8, 0, 580)]
	public void LevelRulesFollowTheLevelNumber(int number, int brickType, int pushMode, int target) {
		Level level=Level.GetInstance();
		level.initLevel(number);
		Assert.Equal(brickType, level.brickType);
		Assert.Equal(pushMode, level.pushMode);
		Assert.Equal(target, level.targetBrick);
	}

	[Fact]
	public void TheLevelIsAlwaysSavedAndBestScoresOnlyRise() {
		Level level=Level.GetInstance();
		level.loadLevelMode();
		Level.score=50;
		level.saveLevelMode(3);
		Level.score=20;
		level.saveLevelMode(2);
		Assert.Equal(2, PlayerPrefs.GetInt("Level", 0));
		Assert.Equal(50, PlayerPrefs.GetInt("ScoreLevel", 0));
		Level.score=0;
		level.loadTimeMode();
		Level.score=40;
		level.saveTimeMode();
		Level.score=10;
		level.saveTimeMode();
		Assert.Equal(40, PlayerPrefs.GetInt("ScoreTime", 0));
	}

	[Fact]
	public void MatchesJoinAcrossColumnsButNotDiagonallyAndNeedFour() {
		PlayController game=Board("level");
		// Type 0 goes to row 3 of columns 1, 2, 5 and 6 and to row 2 of column 0. The first throw
		// adds a fourth cell to column 1's group only diagonally, via column 0, so nothing clears
		// and column 1 holds 5. The second throw makes four straight neighbours, leaving 6-3 in
		// column 1 and 4-1 in column 2. Column 0 keeps all 4.
		Set(game, 0, 1, 3, 2, 3, 0, 2, 5, 3, 6, 3);
		Throw(game, 5, 1);
		Engine.Run(1);
		Assert.Equal(5, Count(game, 1));
		Throw(game, 6, 1);
		Engine.Run(1);
		Assert.Equal(3, Count(game, 1));
		Assert.Equal(3, Count(game, 2));
		Assert.Equal(4, Count(game, 0));
	}

	[Fact]
	public void ATouchBesideTheBricksTakesNothingAndASpecialIsLiftedAlone() {
		PlayController game=Board("level");
		Set(game, Brick.BOOM, 0, 2, 0, 3);
		// y 50 lies well under the bottom brick, so the touch hits nothing and the bricks stay
		// under their panel.
		EasyTouch.On_TouchStart(Finger(0, 50));
		Assert.Empty(game.pickUpList);
		Assert.Equal(4, Count(game, 0));
		Assert.Same(game.listCol[0].brickPanel, game.listCol[0].listBrick[3].transform.parent);
		EasyTouch.On_TouchUp(Finger(0, 50));
		// Column 0 has bombs in rows 2 and 3, yet only the bottom one is lifted.
		EasyTouch.On_TouchStart(Finger(0, game.listCol[0].listBrick[3].transform.position.y-1));
		Assert.Single(game.pickUpList);
		Assert.Equal(3, Count(game, 0));
	}
}
