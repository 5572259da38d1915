/*
 * Checks single rules of the game one at a time: the kick angle and perfect window, tap blocking,
 * milestones, upgrade prices and effects, coin pay, level themes and transitions, obstacles, crash
 * kinds, ads, offline pay and theme scenery. Most tests start a default Game, let it run a frame
 * or two, then call the game's public or private members directly; Game.Call, Get and Set reach
 * the private ones by reflection. Some tests overwrite static state such as the game state or the
 * interstitial timer before acting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// Waits past the tap delay, then stops the bar and sets its angle, so the throw happens at
	/// exactly that angle.
	/// </summary>
	static void ThrowAt(Game game, float angle)
	{
		game.Wait(0.3f);
		Game.Controller.kickBar.StopMovement();
		Game.Controller.kickBar.currentAngle = angle;
		game.Tap();
	}

	[Fact]
	public void PowerFallsWithTheKickAngleAndThePerfectWindowNarrowsOnceHit()
	{
		using (var game = new Game())
		{
			// Power is 1.2 at angle 0 and 1.08 at −87.
			Assert.Equal(1.2f, Game.Controller.GetPowerFromAngle(0f), 4);
			Assert.Equal(1.08f, Game.Controller.GetPowerFromAngle(-87f), 4);
			// On a first throw, 57 is still inside the perfect window and 58 is outside it.
			ThrowAt(game, 57f);
			Assert.True(Game.Plane.fireModeIsActive);
		}
		using (var game = new Game())
		{
			ThrowAt(game, 58f);
			Assert.False(Game.Plane.fireModeIsActive);
		}
		using (var game = new Game("perfectAngleWasHit=1"))
		{
			// Once a perfect hit is saved, 40 no longer counts as perfect, but the throw still
			// happens.
			ThrowAt(game, 40f);
			Assert.False(Game.Plane.fireModeIsActive);
			Assert.True(Game.Controller.planeIsFlying);
		}
	}

	[Fact]
	public void TapsAreIgnoredDuringTheTapDelayAndWhileTheBonusPopupIsOpen()
	{
		using (var game = new Game())
		{
			game.Wait(0.05f);
			// A tap 0.05 s after start falls inside the tap delay and is ignored.
			game.Tap();
			Assert.False(Game.Controller.planeIsFlying);
			game.WeakThrow();
			game.Wait(5f);
			Assert.True(Game.Ui.distanceBonusPanelIsActive);
			// With the bonus popup open, a tap does not throw.
			game.Tap();
			Assert.False(Game.Controller.planeIsFlying);
		}
	}

	[Fact]
	public void MilestonesAreFixedForLevelsOneToFiveThenFollowTheFormula()
	{
		using (var game = new Game())
		{
			int[] levels = { 1, 2, 3, 4, 5, 6, 10 };
			// Levels 1 to 5 use fixed distances; 6 and 10 come from the formula.
			float[] expected = { 3452f, 6220f, 8597f, 11181f, 13826f, 16502f, 27206f };
			for (int i = 0; i < levels.Length; i++)
			{
				Game.Controller.currentLevel = levels[i];
				Assert.Equal(expected[i], Game.Controller.GetDistanceToNextMilestone());
			}
		}
	}

	[Fact]
	public void UpgradeOneSlowsTheGameOnlyAboveLevel25()
	{
		using (var game = new Game())
		{
			Upgrades.instance.parameterLevel_1 = 25;
			// SetTimeScaleRatio must run after a level change for SetTimeScale to use the new
			// level. Level 25 leaves the scale at 1, and level 35 gives 0.86.
			Game.Controller.SetTimeScaleRatio();
			Game.Controller.SetTimeScale(1f);
			Assert.Equal(1f, Time.timeScale, 4);
			Upgrades.instance.parameterLevel_1 = 35;
			Game.Controller.SetTimeScaleRatio();
			Game.Controller.SetTimeScale(1f);
			Assert.Equal(0.86f, Time.timeScale, 4);
		}
	}

	[Fact]
	public void UpgradePricesGrowByTriangularStepsAndByAQuarterForTheFourth()
	{
		using (var game = new Game("currentCoins=10000"))
		{
			game.Wait(0.1f);
			int[] paid = new int[3];
			for (int i = 0; i < 3; i++)
			{
				int before = GameController.moneyAmount;
				game.Press("upgrade1");
				paid[i] = before - GameController.moneyAmount;
			}
			// Prices of 100, 150, 250 and then 400 grow by 50, 100 and 150.
			Assert.Equal(new[] { 100, 150, 250 }, paid);
			Assert.Equal("400", Upgrades.instance.textPrice_1.text);
			game.Press("upgrade4");
			game.Press("upgrade4");
			// After two purchases of upgrade 4, its price reads 156 and its parameter is 1.55.
			Assert.Equal("156", Upgrades.instance.textPrice_4.text);
			Assert.Equal(1.55f, Upgrades.instance.parameter_4, 4);
		}
	}

	[Fact]
	public void EachCoinPaysFiveMoreAndANewRoundStartsAgainAtFive()
	{
		using (var game = new Game())
		{
			game.Wait(0.1f);
			TextMesh label = new GameObject("label").AddComponent<TextMesh>();
			// Three coins pay 5, 10 and 15, which is 30.
			for (int i = 0; i < 3; i++) Game.Controller.CollectCoin(label);
			Assert.Equal(30, GameController.moneyAmount);
			Assert.Equal("+15", label.text);
			// StartGame resets the per-coin pay, so the next coin pays 5 again.
			Game.Controller.StartGame();
			Game.Controller.CollectCoin(label);
			Assert.Equal("+5", label.text);
		}
	}

	[Fact]
	public void LevelThemesAndCombinationTables()
	{
		using (var game = new Game())
		{
			// GetLevelType takes a level and a setting index; levels 1 to 9 use setting 0.
			int[] themes = Enumerable.Range(1, 9).Select(l => (int)Game.Call(Game.Modules, "GetLevelType", l, 0)).ToArray();
			Assert.Equal(new[] { 3, 4, 1, 5, 2, 0, 8, 7, 6 }, themes);
			Assert.Equal(new[] { 1, 4 }, new[] { 0, 1 }.Select(s => (int)Game.Call(Game.Modules, "GetLevelType", 10, s)));
			Assert.Equal(new[] { 6, 7, 8 }, new[] { 0, 1, 2 }.Select(s => (int)Game.Call(Game.Modules, "GetLevelType", 45, s)));
			Assert.Equal(new[] { 1, 4, 7, 8 }, new[] { 0, 1, 2, 3 }.Select(s => (int)Game.Call(Game.Modules, "GetLevelType", 129, s)));
			// The last call, for level 129, leaves 4 here, matching the four types it returned.
			Assert.Equal(4, Game.Get<int>(Game.Modules, "numberOfSettingsInLevel"));
		}
		// Level 45 plays all three of its settings (levels 6, 7 and 8) in turn, and no fourth; then
		// comes the theme of level 46's first setting, level 3.
		using (var game = new Game("currentLevel=45"))
		{
			game.Wait(0.1f);
			// Around 550 modules cover all of level 45's settings and the start of the next level.
			Game.BuildTrackPast(550);
			var themes = Game.Modules.FlyModulesList.Where(m => m != null && m.name.Contains("MODULE")).Select(m => m.name).Distinct();
			Assert.Equal(new[] { "canyon MODULE(Clone)", "Cave MODULE(Clone)", "Arabian MODULE(Clone)", "desert MODULE(Clone)" }, themes);
		}
	}

	[Fact]
	public void TransitionPiecesJoinThemesWithSpecialCasesForFourAndFive()
	{
		using (var game = new Game())
		{
			// Each case sets the previous and next theme by reflection and checks the last piece
			// placed. The same theme (0, 0) gets no transition piece, and most pairs with theme 5
			// get the next theme's module directly. Themes 4 and 5 get a transition piece
			// whichever way round they are joined, and 5 → 4 uses the same piece as 3 → 4.
			game.Wait(0.1f);
			(int from, int to, string placed)[] cases =
			{
				(3, 4, "transition 7(Clone)"), (8, 6, "transition 29(Clone)"), (4, 5, "transition 6(Clone)"),
				(5, 4, "transition 7(Clone)"), (5, 2, "airball MODULE(Clone)"), (1, 5, "snow MODULE(Clone)"),
				(0, 0, "canyon MODULE(Clone)"), (5, 6, "ocean MODULE(Clone)"), (0, 5, "snow MODULE(Clone)"),
			};
			foreach (var c in cases)
			{
				Game.Set(Game.Modules, "previousRandomModuleNum", c.from);
				Game.Set(Game.Modules, "randomModuleNum", c.to);
				Game.Call(Game.Modules, "PlaceNextSettingWithTransition");
				Assert.Equal(c.placed, Game.Modules.FlyModulesList.Last().name);
			}
			Game.Set(Game.Modules, "previousRandomModuleNum", 2);
			Game.Set(Game.Modules, "randomModuleNum", 8);
			// GetTransitionModuleNum returns a number for 2 → 5 (8) even though
			// PlaceNextSettingWithTransition skips a transition piece for other pairs with 5.
			Assert.Equal(35, (int)Game.Call(Game.Modules, "GetTransitionModuleNum"));
			Game.Set(Game.Modules, "randomModuleNum", 5);
			Assert.Equal(8, (int)Game.Call(Game.Modules, "GetTransitionModuleNum"));
		}
	}

	[Fact]
	public void FireBeamsAreSpacedFurtherApartEachTime()
	{
		using (var game = new Game())
		{
			game.Wait(0.1f);
			var track = Game.Modules.FlyModulesList;
			int[] withBeam = Game.Live("fire beam").Select(b => track.IndexOf(b.transform.parent.gameObject)).OrderBy(i => i).ToArray();
			// Beams lie on modules 8, 17 and 27, so the gaps grow from 9 to 10.
			Assert.Equal(new[] { 8, 17, 27 }, withBeam);
		}
	}

	[Fact]
	public void NextLevelRunsOnlyInTheGameState()
	{
		using (var game = new Game())
		{
			game.Wait(0.1f);
			GameController.gameStatesEnum = GameStatesEnum.GAME_OVER;
			// In GAME_OVER, NextLevel does nothing. In GAME it raises the level and sets
			// LEVEL_COMPLETED.
			Game.Controller.NextLevel();
			Assert.Equal(1, Game.Controller.currentLevel);
			GameController.gameStatesEnum = GameStatesEnum.GAME;
			Game.Controller.NextLevel();
			Assert.Equal(2, Game.Controller.currentLevel);
			Assert.Equal(GameStatesEnum.LEVEL_COMPLETED, GameController.gameStatesEnum);
		}
	}

	[Fact]
	public void OfflineCoinsCountWholeMinutesAndHideUnderOne()
	{
		using (var game = new Game())
		{
			game.Wait(0.1f);
			// 119 s is 1 whole minute at the base rate of 0.8, rounded to 1. The double button
			// stays hidden.
			Game.Ui.ShowOfflinePopup(119);
			Assert.True(Game.Ui.offlinePopup.activeSelf);
			Assert.Equal("1", Game.Ui.offlineBonusText.text);
			Assert.False(Game.Ui.offlineDoubleBonusButton.activeSelf);
			// 59 s is no whole minute, so the popup closes.
			Game.Ui.ShowOfflinePopup(59);
			Assert.False(Game.Ui.offlinePopup.activeSelf);
		}
	}

	[Fact]
	public void LowHitsStopAtOnceWaterSinksAndHighHitsFlyOnUntilGameOver()
	{
		using (var game = new Game())
		{
			game.WeakThrow();
			game.Wait(3f);
			Assert.True(Game.Plane.collisionOccured);
			Assert.False(Game.Plane.isFlying);
			float tilt = Game.Plane.transform.eulerAngles.x;
			// A crash after a weak throw leaves a small pitch of 4.671 degrees, read either way
			// round.
			Assert.True(System.Math.Abs(tilt - 4.671f) < 0.1f || System.Math.Abs(tilt - 355.329f) < 0.1f);
		}
		// Level 9's track has water: after the crash, the plane sinks more than 2 units in 2 s.
		using (var game = new Game("currentLevel=9"))
		{
			game.WeakThrow();
			game.Wait(3f);
			Assert.True(Game.Plane.collisionOccured);
			float y = Game.Plane.transform.position.y;
			game.Wait(2f);
			Assert.True(Game.Plane.transform.position.y < y - 2f);
		}
		using (var game = new Game())
		{
			game.PerfectThrow();
			// A rock 15 units ahead is struck high. The plane keeps flying with fire mode off,
			// then game over follows within 1.5 s.
			Game.PutAhead(Game.Live("rock")[0].transform, 15f);
			game.Wait(0.3f);
			Assert.True(Game.Plane.collisionOccured);
			Assert.True(Game.Plane.isFlying);
			Assert.False(Game.Plane.fireModeIsActive);
			game.Wait(1.5f);
			Assert.False(Game.Plane.isFlying);
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
		}
	}

	[Fact]
	public void AnInterstitialPlaysBeforeTheBonusAfter45SecondsUnlessNoAdIsThere()
	{
		using (var game = new Game())
		{
			// 50 s is past the 45 s threshold, so an interstitial delays the bonus panel past 4.5
			// s; it is up by 5.5 s and the timer restarts below 5.
			GameController.interstitialTime = 50f;
			game.WeakThrow();
			game.Wait(4.5f);
			Assert.False(Game.Ui.distanceBonusPanel.activeSelf);
			game.Wait(1f);
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
			Assert.True(GameController.interstitialTime < 5f);
		}
		using (var game = new Game())
		{
			GameController.interstitialTime = 50f;
			// With no ad available, the panel opens on time. Pressing double leaves its button
			// shown and the bonus unchanged.
			game.Scene.Ads.adAvailable = false;
			game.WeakThrow();
			game.Wait(4.5f);
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
			game.Press("double");
			game.Wait(1.5f);
			Assert.True(Game.Ui.distanceDoubleBonusButton.activeSelf);
			Assert.Equal("" + Game.Controller.lastResult, Game.Ui.distanceBonusText.text);
		}
	}

	[Fact]
	public void CaveThemeDarkensAndFogsTheTrack()
	{
		using (var game = new Game("currentLevel=7"))
		{
			game.Wait(0.1f);
			// The cave theme sets fog from 300 with a dark red channel and an opaque overlay;
			// other themes keep fog at 700.
			Assert.Equal(300f, RenderSettings.fogStartDistance);
			Assert.Equal(0x22 / 255f, RenderSettings.fogColor.r, 3);
			Assert.Equal(1f, Engine.Objects.First(o => o.name == "Cave Overlay").GetComponent<MeshRenderer>().material.color.a);
			Assert.True(Game.Modules.FlyModulesList.Take(27).All(m => m.name == "Cave MODULE(Clone)"));
		}
		using (var game = new Game())
		{
			game.Wait(0.1f);
			Assert.Equal(700f, RenderSettings.fogStartDistance);
		}
	}

	[Fact]
	public void ArabianGatesClearTheirSurroundingsAndTheLampLiesOnTheSecondModule()
	{
		using (var game = new Game("currentLevel=8"))
		{
			game.Wait(0.1f);
			var track = Game.Modules.FlyModulesList;
			// Child 3 of an Arabian module is its gates; only the first module shows them, and no
			// rock or tree stands within 110 of them.
			GameObject gates = track[0].transform.GetChild(3).gameObject;
			Assert.Equal("gates", gates.name);
			Assert.True(gates.activeSelf);
			Assert.False(track[1].transform.GetChild(3).gameObject.activeSelf);
			foreach (GameObject obstacle in Game.Live("rock").Concat(Game.Live("tree")))
			{
				Assert.True(Vector3.Distance(obstacle.transform.position, gates.transform.position) >= 110f);
			}
			Assert.True(Game.Modules.lampObject.activeSelf);
			// The lamp lies within track[2]'s span, x 430 to 645.
			Assert.InRange(Game.Modules.lampObject.transform.position.x, 2 * 215f, 3 * 215f);
		}
	}

	[Fact]
	public void AirballRiverFlowsEverySeventhModule()
	{
		using (var game = new Game("currentLevel=5"))
		{
			game.Wait(0.1f);
			bool[] river = Game.Modules.FlyModulesList.Take(20).Select(m => m.transform.GetChild(3).gameObject.activeSelf).ToArray();
			// Child 3, the river, is active on modules 0, 7 and 14.
			Assert.Equal(Enumerable.Range(0, 20).Select(i => i % 7 == 0), river);
		}
	}
}
