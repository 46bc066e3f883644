/*
 * Xunit scenarios that each start the game through the Play helper, drive it with text commands
 * such as "tap Name", "drag Name amount", "key Escape", "pause"/"resume" and "wait seconds", and
 * then check managers, screens, PlayerPrefs and log output. Play.Until polls a condition up to the
 * given limit and carries a label naming what was awaited, while Host.Wait lets game time pass.
 * Most tests begin with Play.Start on the default scene, and many reach the result screen with
 * Play.RunToResult before acting. Each test reads state through the managers' Instance properties,
 * which resolve to the live object of the scene on first use.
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
	/// <summary>One test a feature, played from the start with the example's commands.</summary>
	public class FeatureTests
	{
		[Fact]
		public void Start_TheIntroLoadsTheGameSceneOnTheMenuWithMusicAndMissions()
		{
			Play.Start("Intro");
			// The screen manager only exists once the intro has loaded the game scene, so the wait
			// checks both that it is found and that it has a current screen.
			Play.Until(() => Play.Find<ScreenManager>() != null && ScreenManager.Instance.currentScreen != null, 5, "the game scene");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
			Assert.True(MusicManager.Instance.menuMusic.isPlaying);
			Host.Wait(4);
			// The mission texts are filled after a delay, so the check waits four seconds first
			// and then requires every label to be non-empty.
			Assert.All(StartMissionsManager.Instance.missionsText, t => Assert.NotEqual("", t.text));
			RectTransform missions = StartMissionsManager.Instance.containerTransform;
			// The container scrolls upward; passing 90 means it is moving toward the third
			// mission, and the extra second lets it settle at 135 before the exact check.
			Play.Until(() => missions.anchoredPosition.y > 90, 5, "the third mission");
			Host.Wait(1);
			Assert.Equal(135f, missions.anchoredPosition.y, 1);
			// The intro object is removed once it ends, so a null lookup marks its end.
			Play.Until(() => Play.Find<IntroScreen>() == null, 6, "the intro to end");
		}

		[Fact]
		public void Run_ScoreStarsAndEnemiesRiseUntilTheCarIsWastedAndTheResultShows()
		{
			Play.Start();
			Play.Do("tap StartGame");
			Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
			// An enemy counts as arrived once it is under 10 units from the car.
			Play.Until(() => GameObject.FindGameObjectsWithTag("Enemy").Any(e => (e.transform.position - CarScript.Instance.transform.position).magnitude < 10), 30, "an enemy to reach the car");
			Play.Until(() => Play.All<EnemyCar>().Any(e => e.isDead), 60, "an enemy destroyed");
			Assert.True(GameManager.Instance.playerStars >= 1);
			Play.Until(() => Play.Screen == GameScreens.Result, 120, "the result screen");
			// One completed run means the car was wasted exactly once, which only holds because
			// the game started fresh.
			Assert.Equal(1, UnlockableManager.Instance.wastedTimes);
			Assert.True(GameManager.Instance.carDamage >= CarScript.Instance.carResistance);
			Assert.True(GameManager.Instance.playerScore > 0);
			Host.Wait(2);
			// Two seconds after the result shows, the time scale must be back at normal speed.
			Assert.Equal(1f, Time.timeScale, 2);
		}

		[Fact]
		public void Result_ShowsTheRunAndItsButtonsLeadToOptionsChartsShareMoreGamesAndPlayAgain()
		{
			Play.Start();
			Play.RunToResult();
			Host.Wait(1);
			ResultScreen result = Play.Result;
			Assert.Equal(GameManager.Instance.playerScore.ToString(), result.scoreText.text);
			// The best-score label prefixes the stored best with "TOP ", so a best of 1200 reads
			// "TOP 1200".
			Assert.Equal("TOP " + PlayerPrefs.GetInt("PlayerBestScore"), result.bestScoreText.text);
			Assert.Equal(PlayerPrefs.GetInt("PlayerCash").ToString(), result.cashTxt.text);
			Assert.Equal(ResultScreen.FirstButtonStatus.WinNewItem, result.firstButtonStatus);
			Assert.Equal(ResultScreen.SecondButtonStatus.EarnCash, result.secondButtonStatus);

			Play.Do("tap OptionsButton");
			Assert.Equal(GameScreens.Settings, Play.Screen);
			Play.Do("tap GoBackButton");
			Assert.Same(result, ScreenManager.Instance.currentScreen);

			Play.Do("tap ChartsButton");
			Assert.True(GameManager.Instance.isLoggedInGameServices);
			// After the first tap signs in to game services, the second tap is captured; the word
			// boundaries stop a best score of 12 from matching inside 120.
			Assert.Matches(@"Leaderboard Points \(ALL_TIME\): .*\b" + PlayerPrefs.GetInt("PlayerBestScore") + @"\b", Play.Capture(() => Play.Do("tap ChartsButton")));
			Assert.Contains("OpenURL: http://games.example/moregames", Play.Capture(() => Play.Do("tap MoreGames")));
			// A tap on ShareButton from the result opens the share modal rather than a screen.
			Play.Do("tap ShareButton");
			Assert.Equal(ModalScreen.ModalScreens.ModalShare, ScreenManager.Instance.currentModal.screenType);
			Play.Do("tap DismissButton");
			Assert.Null(ScreenManager.Instance.currentModal);

			// Playing again passes through the Reload screen, so after three seconds the previous
			// screen is Reload and the run state is fresh.
			Play.Do("tap PlayButton", "wait 3");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			Assert.Equal(GameScreens.Reload, ScreenManager.Instance.previousScreen);
			Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
			Assert.Equal(0, GameManager.Instance.playerScore);
			Assert.False(CarScript.Instance.isDead);
			// A new run starts with no star objects active.
			Assert.DoesNotContain(StarSystem.Instance.starObj, star => star.activeSelf);
		}

		[Fact]
		public void Video_TheRewardedVideoEarnsCash()
		{
			Play.Start();
			Play.RunToResult();
			Host.Wait(1);
			int cash = GameManager.Instance.playerCash;
			// Advertisement.Show reports Finished to its callback on a later frame, so the short
			// wait lets the cash reward land before it is checked.
			Play.Do("tap SecondButtonAction", "wait 0.2");
			Assert.Equal(cash + GameParams.coinsEarnedForVideo, GameManager.Instance.playerCash);
			Assert.Equal(ResultScreen.SecondButtonStatus.Earned, Play.Result.secondButtonStatus);
			Assert.Equal(GameParams.coinsEarnedForVideo + " CASH EARNED", Play.Result.secondButtonTxt.text);
			// Once earned, the video button is disabled so the reward cannot be taken twice.
			Assert.False(Play.Result.secondButton.interactable);
		}

		[Fact]
		public void FreeGift_CollectsTheQueuedCoinsAndRestartsTheClock()
		{
			// The saved gift clock is set five hours back so coins have built up by the first
			// result.
			Play.Start(prefs: new Dictionary<string, string> { { "sysString", Play.HoursAgo(5) } });
			Play.RunToResult();
			Host.Wait(1);
			int queued = GiftManager.Instance.coinsQueue;
			// Five hours of waiting must have queued between 20 and 60 coins.
			Assert.InRange(queued, 20, 60);
			// A restart keeps the queue, so the second result offers the free gift instead of the
			// video.
			Play.Restart();
			Assert.Equal(queued, GiftManager.Instance.coinsQueue);
			Play.RunToResult();
			Host.Wait(1);
			Assert.Equal(ResultScreen.SecondButtonStatus.FreeGift, Play.Result.secondButtonStatus);
			int cash = GameManager.Instance.playerCash;
			Play.Do("tap SecondButtonAction");
			Assert.Equal(GameScreens.FreeGift, Play.Screen);
			Assert.Equal(queued.ToString(), ((FreeGiftScreen)ScreenManager.Instance.currentScreen).coinsTxt.text);
			Play.Do("tap CollectButton");
			Assert.Equal(GameScreens.Result, Play.Screen);
			Assert.Equal(cash + queued, GameManager.Instance.playerCash);
			Assert.Equal(0, GiftManager.Instance.coinsQueue);
			// Collecting resets the gift clock to now, so under a minute has passed since.
			Assert.True(GiftManager.Instance.GetTimeDifference().TotalSeconds < 60);
		}

		[Fact]
		public void GiftMachine_OneHundredCashWinsAnItemNotOwnedThatBecomesActive()
		{
			Play.Start();
			Play.RunToResult();
			Host.Wait(1);
			int cash = GameManager.Instance.playerCash;
			// The first run must have earned at least the 100 cash the gift machine costs.
			Assert.True(cash >= 100);
			Play.Do("tap FirstButtonAction");
			Assert.Equal(GameScreens.Gift, Play.Screen);
			Play.Do("tap GetItem", "wait 10");
			Assert.Equal(cash - 100, GameManager.Instance.playerCash);
			// 0 and 5 are the defaults read when no pick is stored; a win that becomes active
			// changes one of them.
			int car = PlayerPrefs.GetInt("ActiveCar", 0), gear = PlayerPrefs.GetInt("ActiveGear", 5);
			ItemManager items = ItemManager.Instance;
			bool wonCar = car != 0 && items.carAvailability[car] == ItemManager.ItemAvailability.Available;
			bool wonGear = gear != 5 && items.gearAvailability[gear] == ItemManager.ItemAvailability.Available;
			// The machine gives either a car or a gear, never both, hence the exclusive or.
			Assert.True(wonCar ^ wonGear);
			Play.Do("tap StartGameWithWonVehicle", "wait 3");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			string won = wonCar ? items.carMesh[car].name : items.gearMesh[gear].name;
			// Instantiated objects carry the "(Clone)" suffix, so the won mesh must name one of
			// the active car or gear.
			Assert.Contains(won + "(Clone)", new[] { GameManager.Instance.activeCar.name, GameManager.Instance.activeGear.name });
		}

		[Fact]
		public void Shop_BrowsesByRarityBuysThroughTheUnpaidStoreAndGoesBackWithOwnedPicks()
		{
			Play.Start();
			Play.Do("tap OpenCarsScreen", "wait 1");
			ShopScreen shop = (ShopScreen)ScreenManager.Instance.currentScreen;
			ItemManager items = ItemManager.Instance;
			Assert.Equal("RUSTBUCKET", shop.carNameTxt.text);
			// A drag of 150 moves one place along carIndexOrdered, so the name shown is that of
			// the second car in that order.
			Play.Do("drag carScrollRect 150", "wait 2");
			int second = items.carIndexOrdered[1];
			Assert.Equal(items.carName[second].ToUpper(), shop.carNameTxt.text);
			Assert.Equal("$0.99", shop.carPriceTxt.text);
			// The store answers unpaid, so the purchase ends in an error message and the car stays
			// not owned with its buy button still shown.
			Play.Do("tap CarButton", "wait 1");
			Assert.Equal("PURCHASE ERROR", ModalManager.Instance.messageTxt.text);
			Assert.NotEqual(ItemManager.ItemAvailability.Available, items.carAvailability[second]);
			Assert.True(shop.carButton.activeSelf);

			// A long drag reaches the end of the list, where the rarity reads MYSTERIOUS; the long
			// drag back returns to the first car.
			Play.Do("drag carScrollRect 6000", "wait 2");
			Assert.Equal("MYSTERIOUS", shop.carRarityTxt.text);
			// Tapping CarButton on the owned first car selects it, then the gear list is dragged
			// back to its start.
			Play.Do("drag carScrollRect -6000", "wait 2", "tap CarButton", "drag gearScrollRect -300", "wait 2");
			Assert.Equal("SPIKED RAM", shop.gearNameTxt.text);
			// Tapping the button of an owned gear selects it and returns to the game screen,
			// storing its index as ActiveGear.
			Play.Do("tap GearButton", "wait 1");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			Assert.Equal(0, PlayerPrefs.GetInt("ActiveGear"));
			Assert.StartsWith("Gear0 Spiked Ram", GameManager.Instance.activeGear.name);
		}

		[Fact]
		public void Settings_MuteBatterySaverTouchPressureRestoreAndBack()
		{
			Play.Start();
			// Setting touch pressure as supported before the settings screen opens makes its knob
			// appear.
			Input.touchPressureSupported = true;
			Play.Do("tap OpenOptionsScreen");
			SettingsScreen settings = (SettingsScreen)ScreenManager.Instance.currentScreen;
			Assert.True(settings.touchPressureKnob.activeSelf);
			// The three toggles mute audio, turn on the battery saver, which disables the
			// sun-shadow component, and store TouchPressure as 1, the key CarUserControl reads in
			// RefreshSettings.
			Play.Do("tap MuteButton", "tap BatterySavButton", "tap TouchPressureButton");
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(GameManager.Instance.batterySaver);
			Assert.False(GameManager.Instance.sunshineScript.enabled);
			Assert.Equal(1, PlayerPrefs.GetInt("TouchPressure"));
			// Restoring purchases reports after a short delay, hence the wait before reading the
			// message.
			Play.Do("tap RestoreButton", "wait 0.2");
			Assert.Equal("PURCHASE RESTORED", ModalManager.Instance.messageTxt.text);
			Play.Do("tap GoBackButton");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			// Mute survives leaving the settings screen.
			Assert.True(GameManager.isMuted);
			Assert.Equal(0f, AudioListener.volume);
		}

		[Fact]
		public void Pause_TheButtonEscapeAndComingBackToTheAppPauseTheRunUntilResumed()
		{
			Play.Start();
			Play.Do("tap StartGame", "wait 2");
			// Three ways to pause are checked in turn: the pause button, the Escape key, and
			// leaving the app for five seconds before coming back.
			foreach (string[] pause in new[] { new[] { "tap PauseButton" }, new[] { "key Escape" }, new[] { "pause", "wait 5", "resume" } })
			{
				int before = GameManager.Instance.playerScore;
				Play.Do(pause);
				Assert.Equal(ModalScreen.ModalScreens.ModalPause, ScreenManager.Instance.currentModal.screenType);
				Assert.Equal(0f, Time.timeScale);
				int score = GameManager.Instance.playerScore;
				// A score point can land in the same frame as the pause, so the score may be one
				// above its earlier value.
				Assert.InRange(score, before, before + 1);
				Host.Wait(2);
				// While paused the time scale is 0, so two seconds pass with no score gained.
				Assert.Equal(score, GameManager.Instance.playerScore);
				Play.Do("tap ResumeButton", "wait 1");
				Assert.Null(ScreenManager.Instance.currentModal);
				Assert.Equal(1f, Time.timeScale);
				Assert.True(GameManager.Instance.playerScore > score);
			}
		}

		[Fact]
		public void Missions_ThreeQuestsProgressInPlayPayOnCompletionAndAreKeptBetweenRuns()
		{
			Play.Start();
			MissionManager missions = MissionManager.Instance;
			// Three quests are queued when the game starts.
			Assert.Equal(3, missions.GetQuestQueue().Count);
			int[] ids = missions.actQuest.Select(q => q.id).ToArray();
			Play.Do("tap StartGame");
			Play.Until(() => missions.actQuest.Any(q => q.completed), 60, "a mission completed");
			MissionManager.ActQuest done = missions.actQuest.First(q => q.completed);
			// The completion modal shows the mission text in upper case and the prize as a plain
			// number.
			Assert.Equal(missions.GetMissionText(Array.IndexOf(missions.actQuest, done)).ToUpper(), MissionsModal.Instance.completedMissionText.text);
			Assert.Equal(done.prize.ToString(), MissionsModal.Instance.completedMissionPrizeText.text);
			Play.Until(() => Play.Screen == GameScreens.Result, 120, "the result screen");
			Play.Do("tap PlayButton", "wait 3");
			// After a replay the same three quests are active in the same order, and the completed
			// one stays completed.
			Assert.Equal(ids, MissionManager.Instance.actQuest.Select(q => q.id).ToArray());
			Assert.True(MissionManager.Instance.actQuest.First(q => q.id == done.id).completed);
			// Only quests not yet completed remain in the queue.
			Assert.Equal(missions.actQuest.Count(q => !q.completed), MissionManager.Instance.GetQuestQueue().Count);
		}

		[Fact]
		public void Bundle_TheOfferShowsItsPriceBuyingAnswersUnpaidAndItIsDismissed()
		{
			Play.Start();
			// The run counter is raised before the run so that the replay after it opens the
			// bundle offer as the current modal.
			GameManager.runsSinceGameOpened = 2;
			Play.RunToResult();
			Play.Do("tap PlayButton", "wait 3");
			ModalBundle offer = (ModalBundle)ScreenManager.Instance.currentModal;
			Assert.Equal("$0.99", offer.bundlePriceTxt.text);
			Assert.True(offer.bundleBuyBtn.interactable);
			Play.Do("tap BuyBundle", "wait 0.5");
			Assert.Equal("PURCHASE ERROR", ModalManager.Instance.messageTxt.text);
			// The store answers unpaid, so none of the bundle's cars become owned.
			Assert.All(BundleManager.Instance.bundle[offer.bundleIndex].cars,
				c => Assert.NotEqual(ItemManager.ItemAvailability.Available, ItemManager.Instance.carAvailability[c]));
			Play.Do("tap DismissButton");
			Assert.Null(ScreenManager.Instance.currentModal);
		}

		[Fact]
		public void Unlocks_BeingWastedUnlocksALockedCarThatTheShopShows()
		{
			Play.Start();
			ItemManager items = ItemManager.Instance;
			// Car 35 starts locked; being wasted once unlocks it to not owned and records 35 in
			// the CarsUnlocked list.
			Assert.Equal(ItemManager.ItemAvailability.Locked, items.carAvailability[35]);
			Play.RunToResult();
			Play.Do("tap PlayButton", "wait 3");
			Assert.Equal(ItemManager.ItemAvailability.NotAvailable, items.carAvailability[35]);
			Assert.Contains("35", PlayerPrefs.GetString("CarsUnlocked").Split(','));
			// Each shop place is 150 of drag, so the drag scales with the car's place in
			// carIndexOrdered; at place 4 it is 600.
			Play.Do("tap OpenCarsScreen", "wait 1", "drag carScrollRect " + 150 * items.carIndexOrdered.IndexOf(35), "wait 2");
			ShopScreen shop = (ShopScreen)ScreenManager.Instance.currentScreen;
			Assert.Equal(items.carName[35].ToUpper(), shop.carNameTxt.text);
			Assert.Equal("$0.99", shop.carPriceTxt.text);
		}

		[Fact]
		public void Notification_AReminderIsScheduledADayAhead()
		{
			Play.Start();
			CrossPlatformNotification reminder = Assert.Single(NPBinding.NotificationService.scheduled);
			// One reminder is scheduled at start, within six minutes of a day ahead.
			Assert.InRange((reminder.FireDate - DateTime.Now).TotalHours, 23.9, 24.1);
			Assert.Contains(reminder.AlertBody, Enumerable.Range(0, 5).Select(i => I2.Loc.ScriptLocalization.Get("Notif" + i)));
			// The body must be one of the five Notif terms translated; an unknown term comes back
			// as itself, so Notif0 differing proves the terms file was read.
			Assert.NotEqual("Notif0", I2.Loc.ScriptLocalization.Get("Notif0"));
		}

		[Fact]
		public void Language_AForcedLanguageSwapsSpritesFontsAndTexts()
		{
			// Forcing "zh" sets the language code that ScriptLocalization.Get uses to pick its
			// column.
			Play.Start(language: "zh");
			Assert.Equal("zh", I2.Loc.LocalizationManager.CurrentLanguageCode);
			LogoSwap logo = Play.Find<LogoSwap>();
			Assert.Same(logo.chineseLogo, logo.logoToSwap.sprite);
			FontFixes fix = Play.Find<FontFixes>();
			Assert.Equal(9f, fix.textRect.anchoredPosition.y, 3);
			Play.Until(() => StartMissionsManager.Instance.missionsText[0].text != "", 5, "the missions");
			// The first mission text must begin with a CJK ideograph, showing the Chinese column
			// was used.
			Assert.Matches(@"^\p{IsCJKUnifiedIdeographs}", StartMissionsManager.Instance.missionsText[0].text);
			Play.RunToResult();
			Assert.Same(InGameScreen.Instance.wastedSpriteChinese, InGameScreen.Instance.wastedImg.sprite);
			Assert.Equal(56, Play.Result.scoreText.fontSize);
			Host.Wait(1);
			Play.Do("tap FirstButtonAction");
			GiftScreen gift = (GiftScreen)ScreenManager.Instance.currentScreen;
			Assert.Same(gift.chineseFontMaterial, gift.textMeshMaterial[0].sharedMaterial);
			Assert.Equal(0.09f, Play.Find<FontSizeFixes>().textLabel.characterSize);
		}

		[Fact]
		public void Destructibles_FenceCashBarrelExplosiveAndCrateReactOnContactAndComeBackOnReload()
		{
			Play.Start();
			// The car is placed at a fixed start so that, driving ahead, it meets the fence, the
			// two barrels and the crate within the five-unit limits below.
			CarScript.Instance.transform.position = new Vector3(0, 0.55f, 0);
			GameObject fence = GameObject.Find("Fence"), crate = GameObject.Find("Crate");
			Vector3 cratePosition = crate.transform.position;
			int cash = GameManager.Instance.playerCash;
			Play.Do("tap StartGame");
			// A broken fence has its collider and renderer turned off rather than being destroyed,
			// so the same object can come back on reload.
			Play.Until(() => !fence.GetComponent<BoxCollider>().enabled, 5, "the fence to break");
			Assert.False(fence.GetComponent<Renderer>().enabled);
			Play.Until(() => GameManager.Instance.playerCash >= cash + GameParams.coinsEarnedForBarrel, 5, "the cash barrel");
			Play.Until(() => GameManager.Instance.carDamage >= GameParams.barrelDamage, 5, "the explosive barrel");
			Play.Until(() => crate.GetComponent<HasBeenTouched>() != null, 5, "the crate to be hit");
			// Moving the crate by hand proves that the reload puts it back at its start, not
			// merely leaves it.
			crate.transform.position += Vector3.right * 5;
			Play.Until(() => Play.Screen == GameScreens.Result, 120, "the result screen");
			Play.Do("tap PlayButton", "wait 3");
			Assert.True(fence.GetComponent<BoxCollider>().enabled);
			Assert.True(fence.GetComponent<Renderer>().enabled);
			Assert.Equal(cratePosition, crate.transform.position);
			// The hit marker component is removed on reload.
			Assert.Null(crate.GetComponent<HasBeenTouched>());
		}

		[Fact]
		public void Sound_EffectsMusicByStateDrumsByEnemyDistanceAndMute()
		{
			Play.Start();
			Assert.Contains(Play.All<AudioSource>(), a => a.clip != null && a.clip.name == "engine_start" && a.isPlaying);
			Play.Do("tap StartGame");
			Assert.True(MusicManager.Instance.ingameMusic.isPlaying);
			Assert.False(MusicManager.Instance.menuMusic.isPlaying);
			TribalDrumsManager drums = TribalDrumsManager.Instance;
			// With no enemy near, the drums sit at their minimum volume.
			Assert.Equal(drums.minValue, drums.drums.volume, 2);
			Play.Until(() => drums.drums.volume > 0.3f, 40, "the drums to swell as an enemy comes near");
			Play.Until(() => Play.Screen == GameScreens.Result, 120, "the result screen");
			Assert.True(MusicManager.Instance.endgameMusic.isPlaying);
			Assert.False(MusicManager.Instance.ingameMusic.isPlaying);
			Play.Do("tap OptionsButton", "tap MuteButton", "tap GoBackButton", "tap PlayButton");
			Assert.Equal(GameScreens.Reload, Play.Screen);
			// Mute set from the result's options still holds through Reload.
			Assert.Equal(0f, AudioListener.volume);
		}

		[Fact]
		public void Display_FpsLabelScrollingTextureAndRotatingProp()
		{
			Play.Start();
			Transform windmill = GameObject.Find("Windmill").transform;
			Material laser = GameObject.Find("LaserFence").GetComponent<Renderer>().material;
			Quaternion rotation = windmill.rotation;
			Vector2 offset = laser.mainTextureOffset;
			Host.Wait(3);
			Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", GUI.lastLabel);
			// The frame label reports milliseconds and fps, and the game runs at 30 fps here.
			Assert.Contains("(30 fps)", GUI.lastLabel);
			Assert.True(laser.mainTextureOffset.x > offset.x);
			// Over three seconds the windmill turns between 60 and 90 degrees and the laser
			// texture's offset moves forward in x.
			Assert.InRange(Quaternion.Angle(rotation, windmill.rotation), 60f, 90f);
		}

		[Fact]
		public void Map_TheTextMapBuildsItsTiles()
		{
			Play.Start("Map");
			string[] rows = System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "map.txt"));
			MapManager map = Play.Find<MapManager>();
			List<GameObject> tiles = Engine.AllObjects.Where(o => o.name.StartsWith("Tile") && o.name.EndsWith("(Clone)")).ToList();
			// Every tile of the text map is instantiated, giving 256 tile clones.
			Assert.Equal(256, tiles.Count);
			// Row r and column c of map.txt become a tile at x = 30r and z = 30c, so row 3, column
			// 5 sits at (90, 0, 150) and uses the prefab whose index is written in that cell.
			GameObject tile = tiles.Single(t => t.transform.position == new Vector3(3 * 30, 0, 5 * 30));
			Assert.Equal(map.tiles[int.Parse(rows[3].Split(',')[5])].name + "(Clone)", tile.name);
			Assert.Equal(new Vector3(30, 30, 1), tile.transform.localScale);
		}

		[Fact]
		public void Share_TheShareScreenIsReachedFromTheResultAndLeadsBackToTheGame()
		{
			Play.Start();
			Play.RunToResult();
			// The first tap opens the share modal and the second, on that modal, moves to the
			// Share screen and closes the modal.
			Play.Do("tap ShareButton", "tap ShareButton");
			Assert.Equal(GameScreens.Share, Play.Screen);
			Assert.Null(ScreenManager.Instance.currentModal);
			// Returning to the game reloads for a fresh run, with the score at 0 and the car not
			// dead.
			Play.Do("tap ReturnToGame", "wait 3");
			Assert.Equal(GameScreens.InGame, Play.Screen);
			Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
			Assert.Equal(0, GameManager.Instance.playerScore);
			Assert.False(CarScript.Instance.isDead);
		}
	}
}
