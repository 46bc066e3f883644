/*
 * Checks the rules beneath missions, items, the gift machine, score and stars, busted and wasted
 * endings, result buttons, the store, screens, unlocks and bundles. Each test starts a fresh game
 * with Play.Start, often with seeded PlayerPrefs. It mixes UI commands sent through Play.Do with
 * direct calls into managers, then reads manager fields and PlayerPrefs. Each Play.Start rebuilds
 * the scene, so a manager reference taken before it must be fetched again, as the first missions
 * test does. One test reads private state by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FuryRoads.Example;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace FuryRoads.Tests
{
	/// <summary>The rules the features rest on, through the game as the start joins it.</summary>
	public class RuleTests
	{
		// ---- missions ----

		[Fact]
		public void Missions_QuestsHaveDistinctCategoriesAndDifficultyFollowsTheMissionsCompleted()
		{
			Play.Start();
			MissionManager missions = MissionManager.Instance;
			// The three active quests must come from three distinct categories, and a fresh
			// profile must get no Difficult quest.
			Assert.Equal(3, missions.actQuest.Select(q => missions.GetQuestCategory(q.type)).Distinct().Count());
			Assert.DoesNotContain(missions.actQuest, q => q.difficulty == MissionManager.QuestDifficulty.Difficult);

			// With 90 missions completed, at least one active quest must be harder than Easy.
			Play.Start(prefs: new Dictionary<string, string> { { "TotalMissionsCompleted", "90" } });
			missions = MissionManager.Instance;
			Assert.Equal(3, missions.actQuest.Select(q => missions.GetQuestCategory(q.type)).Distinct().Count());
			Assert.Contains(missions.actQuest, q => q.difficulty != MissionManager.QuestDifficulty.Easy);
		}

		[Fact]
		public void Missions_CompletingAllThreePaysTheBonusOnceAndNewMissionsComeAfterThePeriod()
		{
			Play.Start();
			Play.Do("tap StartGame");
			MissionManager missions = MissionManager.Instance;
			int cash = GameManager.Instance.playerCash;
			int[] ids = missions.actQuest.Select(q => q.id).ToArray();
			int prizes = missions.actQuest.Sum(q => q.prize);
			// Each quest's counter is driven to zero by calling DecreaseCounter once per remaining
			// count, iterating over a copy of actQuest.
			foreach (MissionManager.ActQuest q in missions.actQuest.ToArray())
				for (int i = q.counter; i > 0; i--) missions.DecreaseCounter(q.type);
			Assert.All(missions.actQuest, q => Assert.True(q.completed));
			// The bonus is the prize total × 1.2, rounded. With prizes of 250 the bonus is 300, so
			// cash must rise by 550.
			int bonus = Mathf.RoundToInt(prizes * 1.2f);
			Assert.Equal(cash + prizes + bonus, GameManager.Instance.playerCash);
			// A second completion check must not pay the bonus again.
			missions.CheckForCompletionBonus(0);
			Assert.Equal(cash + prizes + bonus, GameManager.Instance.playerCash);
			Host.Wait(3.5f);
			Assert.Equal("ALL MISSIONS COMPLETED!", MissionsModal.Instance.completedMissionText.text);

			// Reloading inside the period keeps the same mission ids and queues nothing.
			missions.Reload();
			Assert.Equal(ids, missions.actQuest.Select(q => q.id).ToArray());
			Assert.Empty(missions.GetQuestQueue());
			// HoursAgo(25) writes the stored time as a binary DateTime string from 25 hours back.
			// The next Reload must queue three missions and reset QuestCompletionBonus to 0.
			PlayerPrefs.SetString("sysStringMissions", Play.HoursAgo(25));
			missions.Reload();
			Assert.Equal(3, missions.GetQuestQueue().Count);
			Assert.Equal(0, PlayerPrefs.GetInt("QuestCompletionBonus"));
		}

		// ---- items and the gift machine ----

		[Fact]
		public void Items_AreOrderedByRarityAndOwnershipIsKeptAsAListInPlayerPrefs()
		{
			Play.Start();
			ItemManager items = ItemManager.Instance;
			// carIndexOrdered must be sorted by rarity and cover every car mesh exactly once.
			int[] rarities = items.carIndexOrdered.Select(i => (int)items.carRarity[i]).ToArray();
			Assert.Equal(rarities.OrderBy(r => r), rarities);
			Assert.Equal(items.carMesh.Length, items.carIndexOrdered.Distinct().Count());
			for (int r = 0; r < 3; r++)
			{
				// carSpacesId[r] indexes the last car of rarity r. For r = 0, the entry there is
				// rarity 0 and the next one is rarity 1.
				int last = items.carSpacesId[r];
				Assert.Equal(r, (int)items.carRarity[items.carIndexOrdered[last]]);
				Assert.Equal(r + 1, (int)items.carRarity[items.carIndexOrdered[last + 1]]);
			}
			// A fresh profile owns car 0 and gears 0 and 5. Each add appends the new id to the
			// comma-separated PlayerPrefs list and marks the item Available.
			items.AddCar(3);
			items.AddGear(9);
			Assert.Equal("0,3", PlayerPrefs.GetString("CarsOwned"));
			Assert.Equal("0,5,9", PlayerPrefs.GetString("GearsOwned"));
			Assert.Equal(ItemManager.ItemAvailability.Available, items.carAvailability[3]);
			Assert.Equal(ItemManager.ItemAvailability.Available, items.gearAvailability[9]);
		}

		[Fact]
		public void GiftMachine_WeighsThePotByRarityAndOnlyWinsItemsNotOwned()
		{
			ItemManager items = null;
			// Every car from 0 to 40 except 12 and every gear from 0 to 33 except 13 is owned,
			// leaving exactly one unowned car and one unowned gear.
			Play.Start(prefs: new Dictionary<string, string>
			{
				{ "CarsOwned", string.Join(",", Enumerable.Range(0, 41).Where(i => i != 12)) },
				{ "GearsOwned", string.Join(",", Enumerable.Range(0, 34).Where(i => i != 13)) },
				{ "PlayerCash", "300" }
			});
			items = ItemManager.Instance;
			Play.RunToResult();
			Host.Wait(1);
			Play.Do("tap FirstButtonAction");
			GiftScreen gift = (GiftScreen)ScreenManager.Instance.currentScreen;
			// itemPot is private, so reflection reads it.
			List<int> pot = (List<int>)typeof(GiftScreen).GetField("itemPot", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gift);
			// Gear ids sit after the 41 car ids in the pot, so gear 13 appears as 54. Each unowned
			// item holds 8 entries.
			Assert.Equal(8, pot.Count(i => i == 12));
			Assert.Equal(8, pot.Count(i => i == 41 + 13));
			Assert.Equal(16, pot.Count);
			Play.Do("tap GetItem", "wait 10");
			// After the first draw, only one of the two items may remain in the pot, so every
			// entry of the item won is removed. The winner is also made active.
			Assert.Single(new[] { 12, 41 + 13 }, won => pot.Contains(won));
			Assert.True(PlayerPrefs.GetInt("ActiveCar") == 12 || PlayerPrefs.GetInt("ActiveGear") == 13);
			Play.Do("tap GetItem", "wait 10");
			// The second draw empties the pot, both items become Available and the buy button is
			// hidden.
			Assert.Empty(pot);
			Assert.Equal(ItemManager.ItemAvailability.Available, items.carAvailability[12]);
			Assert.Equal(ItemManager.ItemAvailability.Available, items.gearAvailability[13]);
			Assert.False(gift.buyButtonObj.activeSelf);

			// Two items of one rarity: each draw gives either an even chance
			int carWins = 0;
			// Each round marks both items unowned again, refills the pot through EnterScreen and
			// draws once. Over 40 even draws, about 20 car wins are expected, and 10 to 30 are
			// accepted.
			for (int i = 0; i < 40; i++)
			{
				items.carAvailability[12] = items.gearAvailability[13] = ItemManager.ItemAvailability.NotAvailable;
				gift.EnterScreen();
				gift.GetItemFromPot();
				if (items.carAvailability[12] == ItemManager.ItemAvailability.Available) carWins++;
			}
			Assert.InRange(carWins, 10, 30);
		}

		// ---- score, stars, busted and wasted ----

		[Fact]
		public void Score_SpawnEventsFireOnceEachInScoreOrderAndStarsFollowTheGrades()
		{
			Play.Start();
			Play.Do("tap StartGame");
			GameManager game = GameManager.Instance;
			// One star is granted as soon as the score passes the first grade, and a further point
			// within that grade keeps it at one.
			game.playerScore = GameParams.starGrades[0] + 2;
			Assert.Equal(1, game.playerStars);
			Assert.True(StarSystem.Instance.starObj[0].activeSelf);
			game.playerScore = GameParams.starGrades[0] + 3;
			Assert.Equal(1, game.playerStars);
			Host.Wait(0.5f);
			// Exactly two DeathBuggy copies must exist, so the second score change inside the same
			// grade spawns nothing more.
			Assert.Equal(new[] { "DeathBuggy(Clone)", "DeathBuggy(Clone)" }, GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.name));
			game.playerScore = 40;
			Play.Until(() => GameObject.FindGameObjectsWithTag("Enemy").Length >= 4, 5, "the next spawns");
			// The names are sorted so the comparison ignores spawn order.
			Assert.Equal(new[] { "DeathBuggy(Clone)", "DeathBuggy(Clone)", "FireWall(Clone)", "Man(Clone)" },
				GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.name).OrderBy(n => n));
		}

		[Fact]
		public void BustedWhenHeldStillByAnEnemyAndWastedWhenFallingOffTheMap()
		{
			Play.Start();
			Play.Do("tap StartGame");
			Play.Until(() => GameObject.FindGameObjectsWithTag("Enemy").Length > 0, 10, "an enemy");
			Host.Wait(1);
			// No busted time builds up while the car is driving.
			Assert.Equal(0f, CarScript.Instance.bustedTimer);
			GameObject enemy = GameObject.FindGameObjectsWithTag("Enemy")[0];
			// The car is stopped with an enemy 1.5 units to its side. The game must still be
			// running 0.5 seconds before timeToBusted and must finish within 1 second after that.
			CarScript.Instance.CarStop();
			enemy.transform.position = CarScript.Instance.transform.position + new Vector3(1.5f, 0, 0);
			Host.Wait(GameParams.timeToBusted - 0.5f);
			Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
			Play.Until(() => GameManager.gameStatus == GameManager.GameStatus.Finish, 1, "busted");
			Assert.Same(InGameScreen.Instance.bustedSprite, InGameScreen.Instance.wastedImg.sprite);
			Assert.Equal(0, UnlockableManager.Instance.wastedTimes);

			Play.Start();
			Play.Do("tap StartGame", "wait 1");
			// Moving the car 20 units down must end the run as wasted, show the wasted sprite and
			// count one wasted run, unlike the busted run above.
			CarScript.Instance.transform.position += Vector3.down * 20;
			Host.Wait(0.1f);
			Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);
			Assert.Same(InGameScreen.Instance.wastedSprite, InGameScreen.Instance.wastedImg.sprite);
			Assert.Equal(1, UnlockableManager.Instance.wastedTimes);
		}

		// ---- result screen buttons ----

		[Fact]
		public void ResultButtons_CashToGoBelowAHundredWaitAfterAVideoAndEarnCashOnTheFifthRun()
		{
			// Starting with 0 cash leaves the total under 100 after one run. With 37 cash, for
			// example, the label reads "63 CASH TO GO".
			Play.Start(prefs: new Dictionary<string, string> { { "PlayerCash", "0" }, { "ConsecutiveRuns", "4" } });
			Play.RunToResult();
			Host.Wait(1);
			int cash = GameManager.Instance.playerCash;
			Assert.True(cash < 100);
			Assert.Equal(ResultScreen.FirstButtonStatus.CashToGo, Play.Result.firstButtonStatus);
			Assert.Equal((100 - cash) + " CASH TO GO", Play.Result.firstButtonTxt.text);
			// Console output is captured during the tap and must not contain "tap ResultScreen".
			// The screen must stay on Result.
			Assert.DoesNotContain("tap ResultScreen", Play.Capture(() => Play.Do("tap FirstButtonAction")));
			Assert.Equal(GameScreens.Result, Play.Screen);
			// A stored count of 4 makes this the fifth run. It offers EarnCash and resets
			// ConsecutiveRuns to 0.
			Assert.Equal(ResultScreen.SecondButtonStatus.EarnCash, Play.Result.secondButtonStatus);
			Assert.Equal(0, PlayerPrefs.GetInt("ConsecutiveRuns"));

			Play.Do("tap SecondButtonAction", "wait 0.2", "tap PlayButton", "wait 3", "tap StartGame");
			// Setting WatchedVideo during the next run switches the second button to a mm:ss
			// countdown and makes it non-interactive.
			PlayerPrefs.SetInt("WatchedVideo", 1);
			Play.Until(() => Play.Screen == GameScreens.Result, 180, "the result screen");
			Assert.Equal(ResultScreen.SecondButtonStatus.WaitFor, Play.Result.secondButtonStatus);
			Assert.Matches(@"^FREE CASH IN \d\d:\d\d$", Play.Result.secondButtonTxt.text);
			Assert.False(Play.Result.secondButton.interactable);
		}

		// ---- the store ----

		[Fact]
		public void Store_APurchaseAnswersUnpaidButARecordedPurchaseUnlocksTheItem()
		{
			Play.Start();
			Play.Do("tap OpenCarsScreen", "wait 1", "drag carScrollRect 150", "wait 2");
			// The test uses the car at position 1 in the shop order.
			int car = ItemManager.Instance.carIndexOrdered[1];
			Play.Do("tap CarButton", "wait 1");
			// Without a recorded purchase, the purchase answers PURCHASE ERROR. The captured
			// output shows that no button calls UnlockItem, and the car stays locked.
			Assert.Equal("PURCHASE ERROR", ModalManager.Instance.messageTxt.text);
			Assert.Contains("> no button calls UnlockItem", Play.Capture(() => Play.Do("tap UnlockItem")));
			Assert.NotEqual(ItemManager.ItemAvailability.Available, ItemManager.Instance.carAvailability[car]);

			// Recording a purchase under the car's iOS bundle id makes the next tap answer ALREADY
			// PURCHASED and unlock the car. CarsOwned is split on commas so only a whole id
			// matches.
			Billing.RecordPurchaseForTest(ItemManager.Instance.carIosBundleId[car]);
			Play.Do("tap CarButton", "wait 1");
			Assert.Equal("ALREADY PURCHASED", ModalManager.Instance.messageTxt.text);
			Assert.Equal(ItemManager.ItemAvailability.Available, ItemManager.Instance.carAvailability[car]);
			Assert.Contains(car.ToString(), PlayerPrefs.GetString("CarsOwned").Split(','));
		}

		// ---- screens ----

		[Fact]
		public void ScreenManager_TracksThePreviousScreenAndTheOpenModal()
		{
			Play.Start();
			ScreenManager screens = ScreenManager.Instance;
			// A fresh start has no previous screen and no open modal.
			Assert.Equal(GameScreens.Null, screens.previousScreen);
			Assert.Null(screens.currentModal);
			InGameScreen menu = InGameScreen.Instance;
			Play.Do("tap OpenOptionsScreen", "wait 0.1");
			Assert.Equal(GameScreens.InGame, screens.previousScreen);
			// Unity treats a destroyed object as false, so opening the options screen must destroy
			// the old InGame screen.
			Assert.False(menu);
			Play.Do("tap GoBackButton", "wait 0.1");
			Assert.Equal(GameScreens.Settings, screens.previousScreen);
			// Going back must build a new InGame screen with driveInfo hidden, leaving exactly one
			// active GameScreen.
			Assert.Equal(GameScreens.InGame, Play.Screen);
			Assert.False(InGameScreen.Instance.driveInfo.activeSelf);
			Assert.Single(Play.All<GameScreen>());
			Play.Do("tap StartGame", "tap PauseButton");
			ModalScreen pause = screens.currentModal;
			Assert.Equal(ModalScreen.ModalScreens.ModalPause, pause.screenType);
			// The pause modal must be the canvas's last child, so it draws above everything else.
			// Resuming must destroy it and clear currentModal.
			Assert.Same(pause.transform, screens.canvas.GetChild(screens.canvas.childCount - 1));
			Play.Do("tap ResumeButton");
			Assert.Null(screens.currentModal);
			Assert.False(pause);
		}

		// ---- unlocks and bundles ----

		[Fact]
		public void Unlocks_NeedTheirGoalCountThePerRunRecordBeforeItClearsAndTheOpenShopShowsTheUnlockedCell()
		{
			Play.Start();
			ItemManager items = ItemManager.Instance;
			UnlockableManager unlocks = UnlockableManager.Instance;
			Play.Do("tap StartGame");
			// The run is ended by killing every enemy and then dropping the car off the map. Car
			// 38 must still be NotAvailable afterwards.
			GameManager.Instance.playerScore = 40;
			Host.Wait(1.5f);
			foreach (EnemyCar enemy in Play.All<EnemyCar>().ToArray()) enemy.Explode();
			CarScript.Instance.transform.position += Vector3.down * 20;
			Play.Until(() => Play.Screen == GameScreens.Result, 10, "the result screen");
			Play.Do("tap PlayButton", "wait 3");
			Assert.Equal(ItemManager.ItemAvailability.NotAvailable, items.carAvailability[38]);

			Play.Do("tap OpenCarsScreen", "wait 1");
			ShopScreen shop = ShopScreen.Instance;
			// Gear 7 stays Locked at a smoke selection of 2 and becomes NotAvailable at 3.
			unlocks.smokeSelection = 2;
			unlocks.CheckForDoublesUnlock();
			Assert.Equal(ItemManager.ItemAvailability.Locked, items.gearAvailability[7]);
			unlocks.smokeSelection = 3;
			unlocks.CheckForDoublesUnlock();
			Assert.Equal(ItemManager.ItemAvailability.NotAvailable, items.gearAvailability[7]);
			// Shop cells are children in gearIndexOrdered order. The open shop must show gear 7
			// with the unavailable shader and unlocked color, while gear 21 keeps the locked
			// color.
			UnityEngine.UI.Image cell = shop.gearContent.GetChild(items.gearIndexOrdered.IndexOf(7)).GetComponent<UnityEngine.UI.Image>();
			Assert.Same(shop.unAvailableShader, cell.material.shader);
			Assert.Equal(shop.unlockedColor, cell.material.color);
			UnityEngine.UI.Image other = shop.gearContent.GetChild(items.gearIndexOrdered.IndexOf(21)).GetComponent<UnityEngine.UI.Image>();
			Assert.Equal(shop.lockedColor, other.material.color);
			// A single busted run is enough to make car 36 NotAvailable.
			unlocks.bustedTimes = 1;
			unlocks.CheckForDoublesUnlock();
			Assert.Equal(ItemManager.ItemAvailability.NotAvailable, items.carAvailability[36]);
		}

		[Fact]
		public void Bundles_AreOfferedEveryThirdRunUntilOwnedAndRestoredById()
		{
			Play.Start();
			Host.Wait(0.5f);
			BundleManager bundles = BundleManager.Instance;
			Assert.Null(ScreenManager.Instance.currentModal);
			// With 3 runs since opening, bundle 0 is offered.
			GameManager.runsSinceGameOpened = 3;
			bundles.CheckForBundleOpening();
			Assert.Equal(0, ((ModalBundle)ScreenManager.Instance.currentModal).bundleIndex);
			ScreenManager.Instance.DismissModal(true);

			// Restoring by product id must make every car and gear in bundle 0 Available. The next
			// offer then moves on to bundle 1, and a run count of 4 offers nothing.
			bundles.RestoreBundles("com.furyroads.bundle1");
			Assert.All(bundles.bundle[0].cars, c => Assert.Equal(ItemManager.ItemAvailability.Available, ItemManager.Instance.carAvailability[c]));
			Assert.All(bundles.bundle[0].gears, g => Assert.Equal(ItemManager.ItemAvailability.Available, ItemManager.Instance.gearAvailability[g]));
			bundles.CheckForBundleOpening();
			Assert.Equal(1, ((ModalBundle)ScreenManager.Instance.currentModal).bundleIndex);
			ScreenManager.Instance.DismissModal(true);
			GameManager.runsSinceGameOpened = 4;
			bundles.CheckForBundleOpening();
			Assert.Null(ScreenManager.Instance.currentModal);
		}
	}
}
