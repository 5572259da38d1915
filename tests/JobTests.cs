/*
 * Each test starts the game through Game with a prefs text, then waits, taps, swipes or presses
 * named buttons and checks the HUD text, the plane, the track modules and what the prefs file
 * holds afterwards. Several tests open two or three Game instances in a row; each one is disposed
 * before the next starts. Time passes only through Wait, UntilFlying or Engine.Frame, so every
 * assertion reads the state after a known span of game frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job in jobs.md, through the game as the host starts it.</summary>
public class JobTests
{
	[Fact]
	public void LaunchRestoresSavedProgress()
	{
		// Each pair in this prefs text becomes one line of the prefs file. The file is written
		// before GameScene.Load reads it.
		using (var game = new Game("currentCoins=120;currentLevel=3;bestResult=5000;upgr_1=2;upgr_3=1;lampCollectedTimesNum=2"))
		{
			game.Wait(0.3f);
			Assert.Equal("120", Game.Ui.textMoney.text);
			Assert.Equal("3", Game.Ui.textCurrentLevel.text);
			Assert.Equal("4", Game.Ui.textNextLevel.text);
			// Level 3's milestone is 8597 units, as RuleTests lists; the HUD shows a tenth of
			// that, rounded, so 859.7 reads 860.
			Assert.Equal("860", Game.Controller.textMetersEnd.text);
			Assert.Equal("LEVEL 4", Game.Controller.milestoneGateDistanceText.text);
			// The saved best of 5000 is in the same units and shows as 500.
			Assert.Equal("500", Game.Controller.bestResultMarkText.text);
			Assert.Equal(2, Game.Controller.lampCollectedTimesNum);
			Assert.Equal(new[] { "2", "0", "1", "0" }, new[] { Upgrades.instance.textLevel_1.text, Upgrades.instance.textLevel_2.text, Upgrades.instance.textLevel_3.text, Upgrades.instance.textLevel_4.text });
			// Upgrade 1 costs 250 and upgrade 3 costs 150, more than 120; upgrade 2 costs 100.
			Assert.Equal(new[] { true, false, true }, Upgrades.instance.grayButtons.Take(3).Select(b => b.activeSelf));
			// The kick bar must already be swinging on its own: two readings 0.2 s apart must
			// differ.
			float angle = Game.Controller.kickBar.currentAngle;
			game.Wait(0.2f);
			Assert.NotEqual(angle, Game.Controller.kickBar.currentAngle);
		}
	}

	[Fact]
	public void TrackIsBuiltAheadAndExtendsAsThePlanePasses()
	{
		// High levels of upgrades 1 and 2 make the flight long enough to pass more than 20 modules
		// in 8.5 s.
		using (var game = new Game("currentLevel=2;upgr_1=30;upgr_2=60"))
		{
			game.PerfectThrow();
			var track = Game.Modules.FlyModulesList;
			Assert.Equal(30, track.Count);
			// Level 2 is 27 forest modules, then the transition piece 4 -> 1 and the next level's theme.
			Assert.All(track.Take(27), m => Assert.Equal("forest MODULE(Clone)", m.name));
			Assert.Equal("transition 9(Clone)", track[27].name);
			Assert.Equal("desert MODULE(Clone)", track[28].name);
			// Modules are 215 units long and the track starts at x 0, so the 28th piece sits at
			// 215 × 27 = 5805.
			Assert.Equal(215f * 27, track[27].transform.position.x);
			foreach (string kind in new[] { "rock", "tree", "bush", "crystal", "COLLECTIBLE_coin", "fire beam" })
			{
				Assert.NotEmpty(Game.Live(kind));
			}
			// The track must have grown past its first 30 modules by now.
			game.Wait(8.5f);
			Assert.True(Game.Plane.currentFlyModuleNum > 20);
			Assert.True(track.Count > 30);
		}
		// Level 10 combines level 1 and level 4: meadow modules, then snow ones, over many builds.
		using (var game = new Game("currentLevel=10"))
		{
			game.Wait(0.1f);
			Assert.Equal("meadow MODULE(Clone)", Game.Modules.FlyModulesList[0].name);
			// Seventy modules are enough to reach level 10's second setting.
			Game.BuildTrackPast(70);
			Assert.Contains(Game.Modules.FlyModulesList, m => m != null && m.name == "snow MODULE(Clone)");
		}
		// A cave section placed again keeps its old crystal, so the new one finds no spaced spot;
		// every crystal left standing is one the track keeps spacing from and hides.
		using (var game = new Game("currentLevel=7"))
		{
			game.Wait(0.1f);
			// Regenerating the same cave section three times tests placement when an old crystal
			// is still there.
			var section = Game.Modules.FlyModulesList[5].GetComponent<ObstaclesGenerator>();
			for (int i = 0; i < 3; i++)
			{
				section.CleanGeneration(true);
				section.MakeGeneration(0.5f, false);
			}
			// Only active crystals under cave modules are checked.
			Assert.All(Game.Live("crystal").Where(c => c.activeSelf && c.transform.parent.name == "Cave MODULE(Clone)"), c => Assert.Contains(c.transform, Game.Modules.lightCrystals));
		}
	}

	[Fact]
	public void PerfectThrowStartsFireModeThatEnds()
	{
		using (var game = new Game())
		{
			// One second in, the kick bar is at its centre, so this tap is a perfect throw.
			game.Wait(1f);
			game.Tap();
			Assert.True(Game.Controller.planeIsFlying);
			Assert.True(Game.Controller.textPerfect.activeSelf);
			Assert.True(Game.Plane.fireModeIsActive);
			// A perfect throw drops the time scale below 0.5 at once.
			Assert.True(Time.timeScale < 0.5f);
			// The perfect hit is saved straight away, before the plane leaves the hand.
			Assert.Equal("1", game.Saved()["perfectAngleWasHit"]);
			game.UntilFlying();
			Assert.True(Game.Plane.trailsChangeSizeArray.All(t => t.enabled));
			// Fire mode lasts longer than 3.5 s after release and has ended by 5 s; the fire
			// trails then switch off and the simple trails take over.
			game.Wait(3.5f);
			Assert.True(Game.Plane.fireModeIsActive);
			game.Wait(1.5f);
			Assert.False(Game.Plane.fireModeIsActive);
			Assert.False(Game.Plane.FireTrailsArrayPaperplane[0].GetComponent<TrailRenderer>().enabled);
			Assert.True(Game.Plane.trailsArrayPaperplaneSimple[0].GetComponent<TrailRenderer>().enabled);
		}
	}

	[Fact]
	public void SwipeMovesThePlaneAcrossTheLaneWithinItsBounds()
	{
		using (var game = new Game("upgr_1=30;upgr_2=60"))
		{
			game.PerfectThrow();
			// A negative swipe moves the plane toward positive z.
			game.Scene.Swipe(-30f);
			game.Wait(0.5f);
			float z = Game.Plane.transform.position.z;
			Assert.True(z > 2f);
			game.Wait(8f);
			// After 8 more seconds the plane rests at the upper lane bound of z 75.
			Assert.Equal(75f, Game.Plane.transform.position.z);
			game.Scene.Swipe(600f);
			game.Wait(3f);
			// A large positive swipe takes it to the lower bound of −90. The two bounds differ in
			// size.
			Assert.Equal(-90f, Game.Plane.transform.position.z);
		}
	}

	[Fact]
	public void FlightMovesTheHudAndTheCameraFollows()
	{
		using (var game = new Game())
		{
			game.PerfectThrow();
			float cameraX = Game.Controller.mainCamera.transform.position.x;
			game.Wait(2f);
			int meters = int.Parse(Game.Ui.textMetersProgress.text);
			Assert.True(meters > 10);
			Assert.True(Game.Controller.fillRedBar.localScale.x > 0.05f);
			// The progress ball must have moved right of x −339.
			Assert.True(Game.Controller.imageBallProgress.anchoredPosition.x > -339f);
			Assert.True(Game.Controller.mainCamera.transform.position.x > cameraX + 100f);
			game.Wait(1f);
			Assert.True(int.Parse(Game.Ui.textMetersProgress.text) > meters);
			// Tilted a little up against a target a little down, the camera turns the short way.
			CameraTurnsTheShortWay(Game.Controller.mainCamera.transform, 10f);
		}
		using (var game = new Game())
		{
			game.WeakThrow();
			game.Wait(1f);
			CameraTurnsTheShortWay(Game.Controller.mainCamera.transform, 12f);
		}
	}

	static void CameraTurnsTheShortWay(Transform camera, float targetPitch)
	{
		// A pitch of −5 is read back as 355, so a naive turn from 355 toward 10 would go the long
		// way round.
		camera.eulerAngles = new Vector3(-5f, 90f, 0f);
		Engine.Frame(1f / 60f);
		// This is the shortest angular distance. With the camera left at 355 and a target of 10:
		// (355 − 10 + 540) % 360 = 165, and |165 − 180| = 15.
		float gap = System.Math.Abs((camera.eulerAngles.x - targetPitch + 540f) % 360f - 180f);
		// The upper bound of target + 4.99 (14.99 for a target of 10) fails a camera that did not
		// move, or moved down to 354, which gives 16. A turn up to 356 gives 14 and passes. The
		// lower bound fails a camera that landed exactly on the target.
		Assert.InRange(gap, 0.01f, targetPitch + 4.99f);
	}

	[Fact]
	public void PickupsPayCoinsLiftThePlaneAndSwapInTheCarpet()
	{
		using (var game = new Game())
		{
			game.PerfectThrow();
			var coins = Game.Live("COLLECTIBLE_coin");
			Transform section = coins[0].transform.parent;
			// PutAhead puts the coin 25 units ahead at the plane's height, so it is hit within the
			// next frames.
			Game.PutAhead(coins[0].transform);
			game.Wait(0.4f);
			Game.PutAhead(coins[1].transform);
			game.Wait(0.4f);
			// The first coin pays 5 and the second 10, which makes 15. The second coin's label
			// shows "+10".
			Assert.Equal("15", Game.Ui.textMoney.text);
			Assert.Equal("15", game.Saved()["currentCoins"]);
			Assert.Equal("+10", coins[1].transform.GetChild(0).GetChild(0).GetComponent<TextMesh>().text);
			// A collected coin is parented to the plane.
			Assert.Equal(Game.Plane.transform, coins[0].transform.parent);

			float speed = Game.Get<Vector3>(Game.Plane, "movementVector").x;
			Game.PutAhead(Game.Live("fire beam")[0].transform);
			game.Wait(0.3f);
			// A fire beam adds exactly 20 to the plane's forward speed and turns on the spiral
			// trail.
			Assert.Equal(speed + 20f, Game.Get<Vector3>(Game.Plane, "movementVector").x, 3);
			Assert.True(Game.Plane.spiralTrail.activeSelf);

			// The lamp must be switched on by hand to be collectable on this track.
			Game.Modules.lampObject.SetActive(true);
			Game.PutAhead(Game.Live("LAMP COLLIDER")[0].transform);
			game.Wait(0.6f);
			// Collecting the lamp swaps the plane model from index 0 to index 1.
			Assert.True(Game.Plane.modelsArray[1].activeSelf);
			Assert.False(Game.Plane.modelsArray[0].activeSelf);
			Assert.Equal(1, Game.Controller.lampCollectedTimesNum);

			// The collected coin goes back to the pool and another section takes it; placing the
			// first section again leaves it standing there.
			game.Wait(0.5f);
			var other = Game.Modules.FlyModulesList.First(m => m.transform != section && m.GetComponent<ObstaclesGenerator>() != null).GetComponent<ObstaclesGenerator>();
			// The loop gives up after 20 regenerations if no section takes the pooled coin.
			for (int i = 0; i < 20 && !coins[0].activeSelf; i++)
			{
				other.CleanGeneration(true);
				other.MakeGeneration(0.5f, false);
			}
			Assert.Equal(other.transform, coins[0].transform.parent);
			// Cleaning the first section must not hide a coin that now belongs to another section.
			section.GetComponent<ObstaclesGenerator>().CleanGeneration(true);
			Assert.True(coins[0].activeSelf);
		}
	}

	[Fact]
	public void CrashEndsTheFlightSavesTheBestAndOffersTheBonus()
	{
		using (var game = new Game())
		{
			game.WeakThrow();
			// A weak throw has crashed by 5 s, ending in GAME_OVER with the bonus panel up and no
			// level-complete text.
			game.Wait(5f);
			Assert.True(Game.Plane.collisionOccured);
			Assert.False(Game.Plane.isFlying);
			Assert.Equal(GameStatesEnum.GAME_OVER, GameController.gameStatesEnum);
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
			Assert.False(Game.Ui.levelCompleteText.gameObject.activeSelf);
			int meters = Game.Controller.lastResult;
			Assert.True(meters > 5);
			// The distance bonus equals the flight's meters, and the best-result mark moves to
			// that distance.
			Assert.Equal("" + meters, Game.Ui.distanceBonusText.text);
			Assert.Equal("" + meters, Game.Controller.bestResultMarkText.text);
			Assert.True(Game.Controller.bestResultMark.gameObject.activeSelf);
			// The best result is saved in raw units, ten times the meters shown, so it is more
			// than nine times the meters.
			Assert.True(int.Parse(game.Saved()["bestResult"]) > meters * 9);
		}
	}

	[Fact]
	public void CollectingTheBonusPaysItOnceAndSetsUpTheNextRound()
	{
		using (var game = new Game("currentCoins=40"))
		{
			game.WeakThrow();
			game.Wait(5f);
			int bonus = int.Parse(Game.Ui.distanceBonusText.text);
			game.Press("collect");
			// The second press must not pay again; the total is 40 + bonus once.
			game.Press("collect");
			game.Wait(1f);
			Assert.Equal("" + (40 + bonus), Game.Ui.textMoney.text);
			// The panel stays up for a while after collecting and has closed within 4 s in all.
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
			game.Wait(3f);
			Assert.False(Game.Ui.distanceBonusPanel.activeSelf);
			Assert.Equal("" + (40 + bonus), game.Saved()["currentCoins"]);
			// Closing the panel resets the plane to the start point. After the 0.2 s tap delay, a
			// tap throws again.
			Assert.Equal(Game.Controller.startPoint.position, Game.Plane.transform.position);
			Assert.False(Game.Controller.planeIsFlying);
			game.Wait(0.2f);
			game.Tap();
			Assert.True(Game.Controller.planeIsFlying);
		}
	}

	[Fact]
	public void RewardedVideoDoublesTheBonus()
	{
		using (var game = new Game())
		{
			game.WeakThrow();
			game.Wait(5f);
			int bonus = int.Parse(Game.Ui.distanceBonusText.text);
			game.Press("double");
			// The double button stays visible while the rewarded video plays.
			Assert.True(Game.Ui.distanceDoubleBonusButton.activeSelf);
			game.Wait(1.2f);
			// By 1.2 s the bonus shown has doubled and the button is gone. Collecting then pays
			// twice the bonus from zero coins.
			Assert.Equal("" + bonus * 2, Game.Ui.distanceBonusText.text);
			Assert.False(Game.Ui.distanceDoubleBonusButton.activeSelf);
			game.Press("collect");
			game.Wait(4f);
			Assert.Equal("" + bonus * 2, Game.Ui.textMoney.text);
		}
	}

	[Fact]
	public void ReachingTheMilestoneCompletesTheLevelAndBuildsTheNext()
	{
		using (var game = new Game("upgr_1=30;upgr_2=60"))
		{
			game.PerfectThrow();
			game.Wait(9f);
			// The milestone of level 1 is reached within 9 s, so the level is 2 and saved as 2.
			Assert.Equal(2, Game.Controller.currentLevel);
			Assert.Equal("2", game.Saved()["currentLevel"]);
			Assert.True(Game.Controller.milestoneFireworks.All(f => f.isPlaying));
			Assert.True(Game.Ui.distanceBonusPanel.activeSelf);
			Assert.Equal("LEVEL 1\nCOMPLETED", Game.Ui.levelCompleteText.text);
			// Level 1's milestone is 3452 units; a tenth of that, 345.2, pays 345.
			Assert.Equal("345", Game.Ui.distanceBonusText.text);
			game.Press("collect");
			game.Wait(4f);
			Assert.Equal("2", Game.Ui.textCurrentLevel.text);
			// Level 2's milestone of 6220 reads 622. The new track starts with a forest module at
			// x 0, and the plane waits unthrown.
			Assert.Equal("622", Game.Controller.textMetersEnd.text);
			Assert.Equal("forest MODULE(Clone)", Game.Modules.FlyModulesList[0].name);
			Assert.Equal(0f, Game.Modules.FlyModulesList[0].transform.position.x);
			Assert.False(Game.Plane.isFlying);
		}
	}

	[Fact]
	public void UpgradeTakesThePriceRaisesTheLevelAndSaves()
	{
		using (var game = new Game("currentCoins=260"))
		{
			game.Wait(0.2f);
			game.Press("upgrade1");
			// Upgrade 1 at level 0 costs 100: 260 becomes 160. The next price is 150, and
			// parameter_1 becomes 1.12.
			Assert.Equal("160", Game.Ui.textMoney.text);
			Assert.Equal("1", Upgrades.instance.textLevel_1.text);
			Assert.Equal("150", Upgrades.instance.textPrice_1.text);
			Assert.Equal(1.12f, Upgrades.instance.parameter_1, 4);
			Assert.Equal("1", game.Saved()["upgr_1"]);
			Assert.Equal("160", game.Saved()["currentCoins"]);
			game.Press("upgrade1");
			game.Wait(0.1f);
			// The second purchase takes 150, leaving 10.
			Assert.Equal("10", Game.Ui.textMoney.text);
			game.Press("upgrade3");
			// Upgrade 3 costs more than 10, so the press changes nothing and its button stays
			// grey.
			Assert.Equal("10", Game.Ui.textMoney.text);
			Assert.Equal("0", Upgrades.instance.textLevel_3.text);
			Assert.True(Upgrades.instance.grayButtons[2].activeSelf);
		}
	}

	[Fact]
	public void OfflineEarningsArePaidOnReturnAndLeavingSaves()
	{
		using (var game = new Game("currentCoins=10;upgr_3=2;exitTime=" + Game.TicksAgo(5 * 60 + 30)))
		{
			game.Wait(0.2f);
			Assert.True(Game.Ui.offlinePopup.activeSelf);
			// 5 whole minutes at 0.8 + 2 x 0.275 = 1.35 a minute.
			Assert.Equal("7", Game.Ui.offlineBonusText.text);
			game.Press("offline-collect");
			Assert.Equal("17", Game.Ui.textMoney.text);
			Assert.Equal("17", game.Saved()["currentCoins"]);
			float angle = Game.Controller.kickBar.currentAngle;
			game.Wait(1f);
			// While the offline popup is open, the kick bar stays frozen. It resumes once the
			// popup closes on its own within 4 s.
			Assert.Equal(angle, Game.Controller.kickBar.currentAngle);
			game.Wait(3f);
			Assert.False(Game.Ui.offlinePopup.activeSelf);
			Assert.NotEqual(angle, Game.Controller.kickBar.currentAngle);

			Engine.SendToAll("OnApplicationPause", true);
			// Pausing saves exitTime as ticks within a minute of now.
			Assert.InRange(long.Parse(game.Saved()["exitTime"]), Game.TicksAgo(60), Game.TicksAgo(-60));
			Engine.SendToAll("OnApplicationPause", false);
			// Resuming seconds later counts no whole minute, so no popup opens.
			Assert.True(Game.Ui.offlinePopup.activeSelf == false);
		}
	}

	[Fact]
	public void ScreenRatioPicksTheCanvasResolution()
	{
		using (var game = new Game("", 1125, 2436))
		{
			// Read before the first frame runs, so the next assertion sees the shift the setter
			// applies.
			float upgradesY = game.Scene.CanvasScaler.GetComponent<CanvasScalerSetter>().upgradesPanelRectTransform.anchoredPosition.y;
			game.Wait(0.1f);
			CanvasScalerSetter setter = game.Scene.CanvasScaler.GetComponent<CanvasScalerSetter>();
			Assert.Equal(new Vector2(1125f, 2436f), game.Scene.CanvasScaler.referenceResolution);
			// At the 1125 × 2436 ratio, the reference resolution matches the screen, the top panel
			// moves to y −340 and the upgrades panel moves up 15.
			Assert.Equal(-340f, setter.topPanelRectTransform.anchoredPosition.y);
			Assert.Equal(upgradesY + 15f, setter.upgradesPanelRectTransform.anchoredPosition.y);
		}
		using (var game = new Game("", 1000, 1000))
		{
			game.Wait(0.1f);
			// A square screen falls back to the 1080 × 1920 reference.
			Assert.Equal(new Vector2(1080f, 1920f), game.Scene.CanvasScaler.referenceResolution);
		}
	}
}
