/*
 * Builds the screen and modal objects of the game scene under a prefabs transform and fills each
 * screen component's fields with its children, sprites, colours and tuning values. Each method
 * makes a root through ScreenRoot, adds the screen component, builds children with the Build
 * helpers and returns the component. Buttons are wired by method name to the screen component, so
 * each string passed must match a public method of that component for the click to reach it. The
 * methods share no state and can run in any order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static FuryRoads.Example.Build;

namespace FuryRoads.Example
{
	/// <summary>The screen and modal prefabs of the game scene, with their buttons wired.</summary>
	public static class Screens
	{
		/// <summary>
		/// The root is a RectTransform because every screen is a UI object, and under a non-null
		/// prefabs it comes out active.
		/// </summary>
		static GameObject ScreenRoot(string name, Transform prefabs) { return Rect(name, prefabs).gameObject; }

		public static InGameScreen InGame(Transform prefabs, SunshineCamera sunshine)
		{
			GameObject s = ScreenRoot("InGameScreen", prefabs);
			InGameScreen ig = s.AddComponent<InGameScreen>();
			Image logo = Image("Logo", s.transform);
			// The LogoSwap sits on the logo and is pointed at that same Image, with the European
			// and Chinese sprites it can put on it.
			LogoSwap swap = logo.gameObject.AddComponent<LogoSwap>();
			swap.logoToSwap = logo;
			swap.europeanLogo = Sprite("logo_eu");
			swap.chineseLogo = Sprite("logo_zh");
			ig.logo = logo.gameObject;

			ig.startButtons = Rect("StartButtons", s.transform).gameObject;
			// Each start button calls the InGameScreen method named in its string, and only the
			// Cars button's Image is kept, in selectItemBtnImg.
			Button("StartButton", ig.startButtons.transform, ig, "StartGame");
			ig.selectItemBtnImg = Button("CarsButton", ig.startButtons.transform, ig, "OpenCarsScreen").GetComponent<Image>();
			Button("WeaponsButton", ig.startButtons.transform, ig, "OpenWeaponsScreen");
			Button("OptionsButton", ig.startButtons.transform, ig, "OpenOptionsScreen");

			ig.startMissions = Rect("StartMissions", s.transform).gameObject;
			StartMissionsManager missions = ig.startMissions.AddComponent<StartMissionsManager>();
			missions.maskTransform = Rect("Mask", ig.startMissions.transform);
			missions.containerTransform = Rect("Container", missions.maskTransform);
			// All six mission arrays hold 3 entries filled by the loop below, so index i in every
			// array belongs to the same row, Mission i.
			missions.missionsText = new Text[3];
			missions.missionsPrize = new Text[3];
			missions.missionsTextRect = new RectTransform[3];
			missions.missionsCompletedImg = new Image[3];
			missions.missionsIconsImg = new Image[3];
			missions.missionsCanvasGroup = new CanvasGroup[3];
			for (int i = 0; i < 3; i++)
			{
				RectTransform row = Rect("Mission" + i, missions.containerTransform);
				missions.missionsCanvasGroup[i] = Group(row.gameObject);
				missions.missionsText[i] = Text("MissionText" + i, row);
				missions.missionsTextRect[i] = missions.missionsText[i].GetComponent<RectTransform>();
				missions.missionsPrize[i] = Text("MissionPrize" + i, row);
				missions.missionsCompletedImg[i] = Image("MissionDone" + i, row);
				missions.missionsIconsImg[i] = Image("MissionIcon" + i, row);
			}
			// The font fix gets only the first mission text's rect, with height offsets per
			// language of 0 (European), -3 (Russian) and 9 (Chinese).
			FontFixes fontFixes = missions.gameObject.AddComponent<FontFixes>();
			fontFixes.textRect = missions.missionsTextRect[0];
			fontFixes.europeanFontHeightFix = 0;
			fontFixes.russianFontHeightFix = -3;
			fontFixes.chineseFontHeightFix = 9;

			ig.driveInfo = Rect("DriveInfo", s.transform).gameObject;
			ig.scoreTxt = Text("ScoreTxt", ig.driveInfo.transform, "0");
			ig.cashTxt = Text("CashTxt", ig.driveInfo.transform, "0");
			ig.scoreRectTransform = ig.scoreTxt.GetComponent<RectTransform>();
			ig.cashRectTransform = ig.cashTxt.GetComponent<RectTransform>();
			Button("PauseButton", ig.driveInfo.transform, ig, "PauseButton");
			// The radioactive icon uses a sprite named "radioactive", not its object name.
			ig.radiactiveIcon = Image("RadioactiveIcon", ig.driveInfo.transform, "radioactive");
			// An empty rect whose place is stored as oilDropFinalPos.
			ig.oilDropFinalPos = Rect("OilDropTarget", ig.driveInfo.transform);
			GameObject starsGo = Rect("StarSystem", ig.driveInfo.transform).gameObject;
			Group(starsGo);
			StarSystem stars = starsGo.AddComponent<StarSystem>();
			// Eight images, Star0 to Star7, all with the "star" sprite, under a star panel that
			// also has a CanvasGroup.
			stars.starObj = Enumerable.Range(0, 8).Select(i => Image("Star" + i, starsGo.transform, "star").gameObject).ToArray();
			stars.starPanelTrans = starsGo.GetComponent<RectTransform>();
			stars.barImg = Image("StarBar", starsGo.transform);

			ig.wastedScreen = Rect("WastedScreen", s.transform).gameObject;
			ig.wastedBg = Image("WastedBg", ig.wastedScreen.transform);
			ig.wastedTransform = Rect("WastedLabel", ig.wastedScreen.transform);
			ig.wastedImg = Image("WastedImg", ig.wastedTransform);
			// The wasted overlay is built complete and then hidden, the only part of this screen
			// left inactive.
			ig.wastedScreen.SetActive(false);
			ig.bustedSprite = Sprite("busted");
			ig.wastedSprite = Sprite("wasted");
			ig.bustedSpriteChinese = Sprite("busted_zh");
			ig.wastedSpriteChinese = Sprite("wasted_zh");
			// The start colour is white at zero alpha, and the end colour is a dark red at 0.6
			// alpha.
			ig.wastedStartColor = new Color(1, 1, 1, 0);
			ig.wastedEndColor = new Color(0.5f, 0, 0, 0.6f);
			ig.inGameLayer = Rect("InGameLayer", s.transform).gameObject;
			// The sun camera is passed in, not built here.
			ig.sunshineScript = sunshine;
			return ig;
		}

		public static ResultScreen Result(Transform prefabs)
		{
			GameObject s = ScreenRoot("ResultScreen", prefabs);
			ResultScreen rs = s.AddComponent<ResultScreen>();
			// The root and the Elements child each get a CanvasGroup, stored as canvas and
			// elementsCanvas.
			rs.canvas = Group(s);
			RectTransform elements = Rect("Elements", s.transform);
			rs.elementsCanvas = Group(elements.gameObject);

			rs.firstButton = Button("FirstButton", elements, rs, "FirstButtonAction");
			rs.firstButtonTransform = rs.firstButton.GetComponent<RectTransform>();
			rs.firstButtonTxt = Text("FirstButtonTxt", rs.firstButtonTransform);
			// The first button holds its label and the win-item icon; the second holds its label
			// and four icons: cash, free gift, Facebook and Twitter.
			rs.iconWinItem = Image("IconWinItem", rs.firstButtonTransform);

			rs.secondButton = Button("SecondButton", elements, rs, "SecondButtonAction");
			rs.secondButtonTransform = rs.secondButton.GetComponent<RectTransform>();
			rs.secondButtonTxt = Text("SecondButtonTxt", rs.secondButtonTransform);
			rs.iconEarnCash = Image("IconEarnCash", rs.secondButtonTransform);
			rs.iconFreeGift = Image("IconFreeGift", rs.secondButtonTransform);
			rs.iconFacebookShare = Image("IconFacebook", rs.secondButtonTransform);
			rs.iconTwitterShare = Image("IconTwitter", rs.secondButtonTransform);

			// The charts button is stored as gameCenterButton and calls ChartsButton.
			rs.gameCenterButton = Button("ChartsButton", elements, rs, "ChartsButton");
			rs.chartsButtonTransform = rs.gameCenterButton.GetComponent<RectTransform>();
			rs.playButtonTransform = Button("PlayButton", elements, rs, "PlayButton").GetComponent<RectTransform>();
			rs.settingsButtonTransform = Button("OptionsButton", elements, rs, "OptionsButton").GetComponent<RectTransform>();
			// The share and more-games buttons are wired but not stored in a field.
			Button("ShareButton", elements, rs, "ShareButton");
			Button("MoreGamesButton", elements, rs, "MoreGames");

			rs.scoreText = Text("ScoreText", elements);
			rs.scoreTransform = rs.scoreText.GetComponent<RectTransform>();
			rs.bestScoreText = Text("BestScoreText", elements);
			rs.bestScoreTransform = rs.bestScoreText.GetComponent<RectTransform>();
			rs.cashTxt = Text("CashTxt", elements);
			rs.cashTransform = rs.cashTxt.GetComponent<RectTransform>();
			rs.cashImgTransform = Image("CashImg", elements).GetComponent<RectTransform>();

			// Font sizes per language for the score text are 60 European, 52 Russian and 56
			// Chinese.
			FontSizeFixesUI sizeFix = rs.scoreText.gameObject.AddComponent<FontSizeFixesUI>();
			sizeFix.textLabel = rs.scoreText;
			sizeFix.europeanFontSizeFix = 60;
			sizeFix.russianFontSizeFix = 52;
			sizeFix.chineseFontSizeFix = 56;
			return rs;
		}

		public static ShopScreen Shop(Transform prefabs)
		{
			GameObject s = ScreenRoot("ShopScreen", prefabs);
			ShopScreen shop = s.AddComponent<ShopScreen>();
			shop.carsBgColors = new[] { new Color(0.4f, 0.4f, 0.4f), new Color(0.2f, 0.5f, 0.2f), new Color(0.2f, 0.3f, 0.7f), new Color(0.5f, 0.2f, 0.6f) };
			// ToArray copies the car colours, so the two arrays start equal but a later change to
			// one leaves the other as it is.
			shop.gearsBgColors = shop.carsBgColors.ToArray();
			shop.lockedColor = new Color(0, 0, 0, 1);
			shop.unlockedColor = Color.white;
			// Inactive items are set at 0.7 of the active size of 1.
			shop.inactiveSize = 0.7f;
			shop.activeSize = 1f;
			shop.scaleAnimTime = 0.2f;
			shop.flashAnimTime = 0.3f;
			shop.dragTherehsold = 50;

			// The item cell is made under prefabs itself, not under the shop screen, and is kept
			// in shop.item.
			GameObject cell = Image("ItemCell", prefabs).gameObject;
			shop.item = cell;
			// Shaders are looked up by name, and Shader.Find gives null for a name it cannot find.
			shop.availableShader = Shader.Find("UI/Available");
			shop.unAvailableShader = Shader.Find("UI/NotAvailable");
			shop.lockedShader = Shader.Find("UI/Locked");
			shop.mysteriousShader = Shader.Find("UI/Mysterious");

			// Runs twice, first for cars and then for gears, building the same column with names
			// prefixed by kind: CarColumn, CarPanel, CarNameTxt and so on, then GearColumn and the
			// rest.
			foreach (bool cars in new[] { true, false })
			{
				string kind = cars ? "Car" : "Gear";
				RectTransform column = Rect(kind + "Column", s.transform);
				ScrollRect scroll = column.gameObject.AddComponent<ScrollRect>();
				RectTransform panel = Rect(kind + "Panel", column);
				// The panel is the scroll content and is stored as both the panel and the content
				// of its kind.
				scroll.content = panel;
				// Scrolling calls OnCarChange or OnGearChange on the shop, and the big button
				// calls CarButton or GearButton; the play image sits inside that button.
				scroll.onValueChanged.AddPersistentListener(shop, cars ? "OnCarChange" : "OnGearChange");
				Text nameTxt = Text(kind + "NameTxt", column), rarityTxt = Text(kind + "RarityTxt", column),
					taglineTxt = Text(kind + "TaglineTxt", column), priceTxt = Text(kind + "PriceTxt", column);
				Image flash = Image(kind + "Flash", column), selected = Image(kind + "Selected", column), bg = Image(kind + "BG", column);
				Button button = Button(kind + "Button", column, shop, cars ? "CarButton" : "GearButton");
				Image play = Image(kind + "PlayImg", button.transform);
				// Only the field names differ between the two kinds; the values come from this
				// pass of the loop.
				if (cars)
				{
					shop.carScrollRect = scroll; shop.carPanel = panel; shop.carContent = panel;
					shop.carNameTxt = nameTxt; shop.carRarityTxt = rarityTxt; shop.carTaglineTxt = taglineTxt; shop.carPriceTxt = priceTxt;
					shop.carFlash = flash; shop.carSelected = selected; shop.carBG = bg; shop.carButton = button.gameObject; shop.carPlayImg = play;
				}
				else
				{
					shop.gearScrollRect = scroll; shop.gearPanel = panel; shop.gearContent = panel;
					shop.gearNameTxt = nameTxt; shop.gearRarityTxt = rarityTxt; shop.gearTaglineTxt = taglineTxt; shop.gearPriceTxt = priceTxt;
					shop.gearFlash = flash; shop.gearSelected = selected; shop.gearBG = bg; shop.gearButton = button.gameObject; shop.gearPlayImg = play;
				}
			}
			shop.carButtonSprite = Sprite("buy_car");
			shop.gearButtonSprite = Sprite("buy_gear");
			shop.lockButtonSprite = Sprite("locked");
			return shop;
		}

		public static SettingsScreen Settings(Transform prefabs)
		{
			GameObject s = ScreenRoot("SettingsScreen", prefabs);
			SettingsScreen st = s.AddComponent<SettingsScreen>();
			st.animDuration = 0.2f;
			st.onColor = new Color(0.2f, 0.8f, 0.2f);
			st.offColor = new Color(0.5f, 0.5f, 0.5f);
			// The settings rect is the root's own RectTransform.
			st.settingsRectTransform = s.GetComponent<RectTransform>();
			// Each knob is an image inside its toggle button; the battery saver button calls a
			// method named BatterySavButton.
			st.firstKnob = Image("MuteKnob", Button("MuteButton", s.transform, st, "MuteButton").transform).gameObject;
			st.secondKnob = Image("BatteryKnob", Button("BatterySaverButton", s.transform, st, "BatterySavButton").transform).gameObject;
			st.touchPressureText = Text("TouchPressureText", s.transform, "TOUCH PRESSURE").gameObject;
			// touchPressureKnob holds the touch pressure button's object, and thirdKnob holds the
			// image inside it.
			st.touchPressureKnob = Button("TouchPressureButton", s.transform, st, "TouchPressureButton").gameObject;
			st.thirdKnob = Image("TouchPressureKnob", st.touchPressureKnob.transform).gameObject;
			Button("RestoreButton", s.transform, st, "RestoreButton");
			Button("BackButton", s.transform, st, "GoBackButton");
			return st;
		}

		public static ReloadScreen Reload(Transform prefabs)
		{
			GameObject s = ScreenRoot("ReloadScreen", prefabs);
			ReloadScreen rl = s.AddComponent<ReloadScreen>();
			rl.bgImg = Image("Bg", s.transform);
			rl.haloImg = Image("Halo", s.transform);
			rl.logoImg = Image("Logo", s.transform);
			rl.logoTransform = rl.logoImg.transform;
			// The reload sound is a non-looping clip of length 1.5 on the screen root.
			rl.reloadSfx = Audio(s, Clip("reload", 1.5f));
			return rl;
		}

		public static GiftScreen Gift(Transform prefabs)
		{
			GameObject s = ScreenRoot("GiftScreen", prefabs);
			GiftScreen gs = s.AddComponent<GiftScreen>();
			gs.elementCanvas = Group(s);
			gs.bgImage = Image("Bg", s.transform);
			gs.defaultBgColor = new Color(0.1f, 0.1f, 0.1f);
			gs.cashTxt = Text("CashTxt", s.transform);
			gs.buyButton = Button("BuyButton", s.transform, gs, "GetItem");
			gs.buyButtonObj = gs.buyButton.gameObject;
			gs.backButton = Button("BackButton", s.transform, gs, "ReturnToMenu");
			Button("PlayWithItemButton", s.transform, gs, "StartGameWithWonVehicle");

			// The slot machine is a plain object tree, not UI rects: rarity slot, category slot,
			// mouth with its flame particles, and gift, while the gift explosion hangs from the
			// screen root.
			gs.slotMachine = Obj("SlotMachine", s.transform);
			gs.slotMachineTransform = gs.slotMachine.transform;
			gs.raritySlotTransform = Obj("RaritySlot", gs.slotMachineTransform).transform;
			gs.categorySlotTransform = Obj("CategorySlot", gs.slotMachineTransform).transform;
			gs.mouthTransform = Obj("Mouth", gs.slotMachineTransform).transform;
			gs.mouthFlames = Particles("MouthFlames", gs.mouthTransform).gameObject;
			gs.gift = Obj("Gift", gs.slotMachineTransform);
			gs.giftTransform = gs.gift.transform;
			gs.giftExplosion = Particles("GiftExplosion", s.transform).gameObject;

			gs.wonItemImage = Image("WonItemImage", s.transform);
			gs.wonItemTransform = gs.wonItemImage.transform;
			gs.wonItemNameTxt = Text("WonItemName", s.transform);
			gs.wonItemDescriptionTxt = Text("WonItemDescription", s.transform);
			// The slot sound loops, with a clip of length 6.
			gs.audioSource = Audio(s, Clip("slot_loop", 6f), true);

			// Three font materials are made, one per language, but only European and Russian get a
			// Font object.
			gs.europeanFontMaterial = new Material(Shader.Find("Font/European"));
			gs.russianFontMaterial = new Material(Shader.Find("Font/Russian"));
			gs.chineseFontMaterial = new Material(Shader.Find("Font/Chinese"));
			gs.europeanFont = new Font { name = "European" };
			gs.russianFont = new Font { name = "Russian" };
			// The WIN label is a TextMesh with size fixes per language of 0.1, 0.08 and 0.09 and
			// its own renderer, whose material is named SlotLabel.
			GameObject label = Obj("SlotLabel", gs.slotMachineTransform);
			label.AddComponent<TextMesh>().text = "WIN";
			FontSizeFixes sizeFix = label.AddComponent<FontSizeFixes>();
			sizeFix.textLabel = label.GetComponent<TextMesh>();
			sizeFix.europeanFontSizeFix = 0.1f;
			sizeFix.russianFontSizeFix = 0.08f;
			sizeFix.chineseFontSizeFix = 0.09f;
			// textMeshMaterial holds the label's renderer as its one entry.
			gs.textMeshMaterial = new[] { Mesh(label) };
			return gs;
		}

		public static FreeGiftScreen FreeGift(Transform prefabs)
		{
			GameObject s = ScreenRoot("FreeGiftScreen", prefabs);
			FreeGiftScreen fg = s.AddComponent<FreeGiftScreen>();
			fg.coinsTxt = Text("CoinsTxt", s.transform);
			// Collect calls the screen's CollectButton.
			Button("CollectButton", s.transform, fg, "CollectButton");
			return fg;
		}

		public static ShareScreen Share(Transform prefabs)
		{
			GameObject s = ScreenRoot("ShareScreen", prefabs);
			ShareScreen sh = s.AddComponent<ShareScreen>();
			// The share screen has only a title and a return button that calls ReturnToGame.
			Text("ShareTitle", s.transform, "SHARE YOUR RUN");
			Button("ReturnButton", s.transform, sh, "ReturnToGame");
			return sh;
		}

		public static ModalPause Pause(Transform prefabs)
		{
			GameObject s = ScreenRoot("ModalPause", prefabs);
			ModalPause mp = s.AddComponent<ModalPause>();
			Text("PauseTitle", s.transform, "PAUSED");
			// Resume calls ResumeButton, which dismisses the pause modal.
			Button("ResumeButton", s.transform, mp, "ResumeButton");
			return mp;
		}

		public static ModalShare ShareModal(Transform prefabs)
		{
			GameObject s = ScreenRoot("ModalShare", prefabs);
			ModalShare ms = s.AddComponent<ModalShare>();
			// Both buttons call ModalShare methods of the same name.
			Button("ShareButton", s.transform, ms, "ShareButton");
			Button("DismissButton", s.transform, ms, "DismissButton");
			return ms;
		}

		public static ModalBundle Bundle(Transform prefabs)
		{
			GameObject s = ScreenRoot("ModalBundle", prefabs);
			ModalBundle mb = s.AddComponent<ModalBundle>();
			mb.bundlePriceTxt = Text("BundlePriceTxt", s.transform);
			// The bundle's buy button calls BuyBundle and its back button calls DismissButton,
			// both on ModalBundle.
			mb.bundleBuyBtn = Button("BuyButton", s.transform, mb, "BuyBundle");
			mb.backBtn = Button("BackButton", s.transform, mb, "DismissButton");
			return mb;
		}
	}
}
