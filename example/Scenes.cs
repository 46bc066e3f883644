/*
 * Builds each scene in code and registers it with Engine by name. Each builder creates root
 * objects, fills in component fields that point at each other, and activates the roots only at the
 * end. Game first creates a Prefabs parent and fills the item catalog into it. It then creates
 * managers, UI panels, world props and the worm, collecting every root it made through a local
 * helper and activating them all in one final loop. The remaining helpers build small data
 * records: spawn events, unlockables, bundles and quests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static FuryRoads.Example.Build;

namespace FuryRoads.Example
{
	/// <summary>The scenes, built in code as their scene files would hold them (art is blank placeholders).</summary>
	public static class Scenes
	{
		/// <summary>GameManager's inspector language: null leaves the device language.</summary>
		public static string ForcedLanguage;

		/// <summary>
		/// The names are the keys other code loads by. Intro's screen.level uses
		/// "GameSceneDralavex", so it must match the name registered here.
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene("Intro", Intro);
			Engine.RegisterScene("GameSceneDralavex", Game);
			Engine.RegisterScene("Map", Map);
		}

		/// <summary>
		/// Creates the logo screen on its own canvas and camera. The fades take 0.5 + 1 + 0.5 = 2
		/// seconds in total, the same length given to the logo clip. After that the screen moves on
		/// to the game scene.
		/// </summary>
		static void Intro()
		{
			GameObject canvas = Root("IntroCanvas");
			GameObject intro = Root("Intro");
			IntroScreen screen = intro.AddComponent<IntroScreen>();
			screen.canvas = canvas;
			screen._camera = Obj("IntroCamera", intro.transform);
			screen._camera.AddComponent<Camera>();
			screen.bgImg = Image("Bg", canvas.transform);
			screen.logoMMImg = Image("StudioLogo", canvas.transform);
			screen.logoGameImg = Image("GameLogo", canvas.transform);
			screen.mmBg = Color.white;
			screen.gameBg = Color.black;
			screen.logoSfx = Audio(intro, Clip("logo", 2f));
			screen.fadeInTime = 0.5f;
			screen.stayTime = 1f;
			screen.fadeOutTime = 0.5f;
			screen.level = "GameSceneDralavex";
			canvas.SetActive(true);
			intro.SetActive(true);
		}

		/// <summary>
		/// Creates four tile prefabs in the order Sand, Road, Rocks, Water, a map car at (75, 0,
		/// 75), and a MapManager that reads its layout from Resources/map.txt next to the
		/// application. File.ReadAllText throws if that file is missing.
		/// </summary>
		static void Map()
		{
			GameObject prefabs = Root("Prefabs");
			GameObject[] tiles = new[] { "Sand", "Road", "Rocks", "Water" }.Select(n =>
			{
				GameObject tile = Obj("Tile" + n, prefabs.transform);
				Mesh(tile);
				return tile;
			}).ToArray();
			GameObject car = Root("MapCar", new Vector3(75, 0, 75));
			GameObject manager = Root("MapManager");
			MapManager map = manager.AddComponent<MapManager>();
			map.carPos = car.transform;
			map.txtMap = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "map.txt")));
			map.tiles = tiles;
			car.SetActive(true);
			manager.SetActive(true);
		}

		/// <summary>
		/// Wraps a particle prefab with ParticleUtils and an auto-destroy component tagged with its
		/// effect type. ParticleManager keeps one such prefab per field.
		/// </summary>
		static GameObject Particle(string name, Transform prefabs, ParticleManager.Type type)
		{
			GameObject p = Particles(name, prefabs).gameObject;
			p.AddComponent<ParticleUtils>();
			p.AddComponent<ParticleSystemAutoDestroy>().type = type;
			return p;
		}

		/// <summary>
		/// The root helper records each root it creates in scene for the final activation loop.
		/// Prefabs is made with Root directly, so it stays out of that list and the loop never
		/// activates it.
		/// </summary>
		static void Game()
		{
			List<GameObject> scene = new List<GameObject>();
			Func<string, GameObject> root = n => { GameObject g = Root(n); scene.Add(g); return g; };
			Transform prefabs = Root("Prefabs").transform;

			// Items
			GameObject rocket = Obj("Rocket", prefabs);
			// There are two rocket prefabs. The enemy one has speed 1, and the player one keeps
			// GearMoveTowardsPlayer's default speed. Fill hands the enemy rocket to enemy RPGs and
			// the player rocket to player RPG gears.
			Box(rocket, new Vector3(1, 1, 2), Vector3.zero, true);
			rocket.AddComponent<GearMoveTowardsPlayer>().speed = 1f;
			GameObject playerRocket = Obj("PlayerRocket", prefabs);
			Box(playerRocket, new Vector3(1, 1, 2), Vector3.zero, true);
			playerRocket.AddComponent<GearMoveTowardsPlayer>();
			ItemManager items = root("ItemManager").AddComponent<ItemManager>();
			// Catalog.Fill creates every car, gear and enemy prefab under prefabs, so those
			// objects exist before any manager below is wired.
			Catalog.Fill(items, prefabs, rocket, playerRocket);

			// Effects
			ParticleManager particles = root("ParticleManager").AddComponent<ParticleManager>();
			// Pooled particles are parented under the manager itself.
			particles.particlePool = particles.transform;
			particles.pDamageExplosion = Particle("DamageExplosion", prefabs, ParticleManager.Type.DamageExplosion);
			particles.pDamageExplosionAlt = Particle("DamageExplosionAlt", prefabs, ParticleManager.Type.DamageExplosionAlt);
			particles.pCarExplosion = Particle("CarExplosion", prefabs, ParticleManager.Type.CarExplosion);
			particles.pCarBigExplosion = Particle("CarBigExplosion", prefabs, ParticleManager.Type.CarBigExplosion);
			particles.pDamageSmoke = Particle("DamageSmoke", prefabs, ParticleManager.Type.DamageSmoke);
			particles.pDamageWhiteSmoke = Particle("DamageWhiteSmoke", prefabs, ParticleManager.Type.DamageWhiteSmoke);
			particles.pDamageFallout = Particle("DamageFallout", prefabs, ParticleManager.Type.DamageFallout);
			particles.pLaserDamage = Particle("LaserDamage", prefabs, ParticleManager.Type.DamageLaser);
			particles.pEmpDamage = Particle("EmpDamage", prefabs, ParticleManager.Type.DamageEmp);
			particles.pFlameDamage = Particle("FlameDamage", prefabs, ParticleManager.Type.DamageFlamethrower);
			particles.pWaterDamage = Particle("WaterDamage", prefabs, ParticleManager.Type.DamageWater);
			particles.pBushExplosion = Particle("BushExplosion", prefabs, ParticleManager.Type.DamageFence);
			// Bush and fence explosions are separate prefabs that share the DamageFence type.
			particles.pFenceExplosion = Particle("FenceExplosion", prefabs, ParticleManager.Type.DamageFence);
			particles.pEmpExplosion = Particle("EmpExplosion", prefabs, ParticleManager.Type.EmpExplosion);
			particles.pHomoExplosion = Particle("HomoExplosion", prefabs, ParticleManager.Type.HomoExplosion);
			particles.pCarSand = Particle("CarSand", prefabs, ParticleManager.Type.CarSand);
			particles.pCarPerpetualSand = Particle("CarPerpetualSand", prefabs, ParticleManager.Type.CarPerpetualSand);
			particles.pCarTrails = Particle("CarTrails", prefabs, ParticleManager.Type.CarTrails);
			particles.pCarWhiteSmoke = Particle("CarWhiteSmoke", prefabs, ParticleManager.Type.CarWhiteSmoke);
			particles.pCarBlackSmoke = Particle("CarBlackSmoke", prefabs, ParticleManager.Type.CarBlackSmoke);
			particles.pCarDeathSmoke = Particle("CarDeathSmoke", prefabs, ParticleManager.Type.CarDeathSmoke);
			particles.pCarFalloutSmoke = Particle("CarFalloutSmoke", prefabs, ParticleManager.Type.CarFalloutSmoke);

			SfxManager sfx = root("SfxManager").AddComponent<SfxManager>();
			// The sound pool is likewise the manager's own transform.
			sfx.sfxPool = sfx.transform;
			sfx.crashes = Clips("crash", 3, 0.8f);
			sfx.bigCrashes = Clips("bigcrash", 2, 1.2f);
			sfx.explosions = Clips("explosion", 3, 1.5f);
			sfx.gargantuaExplosion = Clip("gargantua", 3f);
			sfx.fenceExplosion = Clips("fence", 2, 0.7f);
			sfx.cash = Clip("cash", 0.5f);
			sfx.smg = Clips("smg", 2, 0.4f);
			sfx.shotgun = Clip("shotgun", 0.8f);
			sfx.flamethrower = Clip("flamethrower", 2f);
			sfx.sniper = Clip("sniper", 1f);
			sfx.laser = Clip("laser", 0.6f);
			sfx.RPG = Clip("rpg", 1f);
			sfx.smoke = Clip("smoke", 1f);
			sfx.nitro = Clip("nitro", 1.5f);
			sfx.emp = Clip("emp", 1.5f);
			sfx.mines = Clip("mines", 0.5f);
			sfx.oil = Clip("oil", 0.5f);
			sfx.spikes = Clip("spikes", 0.5f);
			sfx.nytroglycerin = Clip("nitroglycerin", 0.5f);
			sfx.fallout = Clip("fallout", 1f);
			sfx.fiftycal = Clip("fiftycal", 0.5f);
			sfx.waterlauncher = Clip("waterlauncher", 1f);
			sfx.oneofivemm = Clip("105mm", 1f);
			sfx.gatling = Clip("gatling", 0.5f);
			sfx.engineStart = Clip("engine_start", 1.5f);
			sfx.bustedWasted = Clip("busted_wasted", 2f);
			sfx.tada = Clip("tada", 1f);
			sfx.button = Clip("button", 0.2f);
			sfx.GUIItemSelect = Clip("item_select", 0.4f);
			sfx.GUIPage = Clip("page", 0.4f);
			sfx.GUIClick = Clip("click", 0.2f);
			sfx.GUISwitch = Clip("switch", 0.2f);
			sfx.HUDSkullAlert = Clip("skull_alert", 0.5f);
			sfx.slotStart = Clip("slot_start", 1f);
			sfx.slotReelStop = Clip("slot_reel_stop", 0.5f);
			sfx.slotSkullFlame = Clip("slot_skull_flame", 1f);
			sfx.slotPresentZoomIn = Clip("slot_zoom", 0.5f);
			sfx.slotPresentExplosion = Clip("slot_explosion", 1f);
			sfx.radioactiveArea = Audio(Obj("RadioactiveArea", sfx.transform), Clip("radioactive", 5f), true);

			MusicManager music = root("MusicManager").AddComponent<MusicManager>();
			music.menuMusic = Audio(Obj("MenuMusic", music.transform), Clip("menu_music", 90f), true);
			music.ingameMusic = Audio(Obj("IngameMusic", music.transform), Clip("ingame_music", 120f), true);
			music.endgameMusic = Audio(Obj("EndgameMusic", music.transform), Clip("endgame_music", 30f), true);

			root("DestructibleManager").AddComponent<DestructibleManager>();
			root("GiftManager").AddComponent<GiftManager>();
			// Canvas and its panels
			GameObject canvas = root("Canvas");
			// The canvas gets a RectTransform so the panels below can be laid out as UI rects.
			canvas.AddComponent(typeof(RectTransform));

			GameObject cameraGo = root("Main Camera");
			CameraScript cameraScript = cameraGo.AddComponent<CameraScript>();
			cameraScript._camera = cameraGo.AddComponent<Camera>();
			SunshineCamera sunshineCamera = cameraGo.AddComponent<SunshineCamera>();
			cameraScript.flashImg = Image("CameraFlash", canvas.transform);
			// The flash image starts fully transparent.
			cameraScript.flashImg.color = new Color(1, 1, 1, 0);

			GameObject missionsModalGo = Rect("MissionsModal", canvas.transform).gameObject;
			MissionsModal missionsModal = missionsModalGo.AddComponent<MissionsModal>();
			// The modal's texts and result images sit under Container, which sits under Mask. The
			// completed and failed images start hidden.
			missionsModal.maskTransform = Rect("Mask", missionsModalGo.transform);
			missionsModal.containerTransform = Rect("Container", missionsModal.maskTransform);
			missionsModal.completedMissionText = Text("CompletedMissionText", missionsModal.containerTransform);
			missionsModal.completedMissionPrizeText = Text("CompletedMissionPrize", missionsModal.containerTransform);
			missionsModal.imgCompleted = Image("ImgCompleted", missionsModal.containerTransform, "completed").gameObject;
			missionsModal.imgFailed = Image("ImgFailed", missionsModal.containerTransform, "failed").gameObject;
			missionsModal.imgCompleted.SetActive(false);
			missionsModal.imgFailed.SetActive(false);

			GameObject messageGo = Rect("ModalManager", canvas.transform).gameObject;
			ModalManager messages = messageGo.AddComponent<ModalManager>();
			// The message modal is faded through a group on its own object, and its RectTransform
			// is looked up from that same object.
			messages.messageAlpha = Group(messageGo);
			messages.rectTransform = messageGo.GetComponent<RectTransform>();
			messages.messageTxt = Text("MessageTxt", messageGo.transform);

			OilDrop oil = root("OilDrop").AddComponent<OilDrop>();
			oil.oilDropImg = Image("OilDropImg", prefabs).gameObject;

			// The run
			GameManager game = root("GameManager").AddComponent<GameManager>();
			game.sunshineScript = cameraGo.AddComponent<Sunshine>();
			game.explodedMaterial = new Material(Shader.Find("Exploded"));
			game.carsBgColors = new[] { new Color(0.4f, 0.4f, 0.4f), new Color(0.2f, 0.5f, 0.2f), new Color(0.2f, 0.3f, 0.7f), new Color(0.5f, 0.2f, 0.6f) };
			// ToArray copies the array, so changing one colour set leaves the other unchanged.
			game.gearsBgColors = game.carsBgColors.ToArray();
			game.engineSound = Clips("engine", 20, 4f);
			game.enemyEngineSound = Clip("enemy_engine", 4f);
			game.musicSource = Audio(game.gameObject, Clip("music", 120f), true);
			// Two spawn points sit under the GameManager, one at the origin and one at (30, 0.55,
			// -20), both 0.55 above ground level.
			game.spawnPoints = Obj("SpawnPoints", game.transform).transform;
			Obj("SpawnPoint0", game.spawnPoints, new Vector3(0, 0.55f, 0));
			Obj("SpawnPoint1", game.spawnPoints, new Vector3(30, 0.55f, -20));
			// The language is forced only when ForcedLanguage is set. A code missing from
			// Languages, such as "pt", makes the indexer throw KeyNotFoundException.
			if (ForcedLanguage != null)
			{
				game.forceLanguageEnabled = true;
				game.forceLanguage = Languages[ForcedLanguage];
			}
			// Enemies are tied to score thresholds, listed in ascending score from 6 to 300. Some
			// enemies appear more than once, for example DeathBuggy at 6, 15 and 120.
			game.SpawnEvents = new List<GameManager.ScoreSpawnEvent>
			{
				Spawn(6, EnemyManager.Enemy.DeathBuggy), Spawn(15, EnemyManager.Enemy.DeathBuggy), Spawn(25, EnemyManager.Enemy.Man),
				Spawn(35, EnemyManager.Enemy.FireWall), Spawn(50, EnemyManager.Enemy.Helicopter), Spawn(65, EnemyManager.Enemy.BossFoot),
				Spawn(80, EnemyManager.Enemy.DeathBuggyAlt), Spawn(100, EnemyManager.Enemy.SoundBarrier), Spawn(120, EnemyManager.Enemy.DeathBuggy),
				Spawn(140, EnemyManager.Enemy.PeaceBringer), Spawn(170, EnemyManager.Enemy.Gargantua), Spawn(200, EnemyManager.Enemy.Leviathan),
				Spawn(230, EnemyManager.Enemy.DeathBuggyAlt), Spawn(260, EnemyManager.Enemy.FireWall), Spawn(300, EnemyManager.Enemy.BossFoot)
			};

			// Script order: GameManager switches the language before the missions write their texts
			MissionManager missions = root("MissionManager").AddComponent<MissionManager>();
			missions.quest = Quests();
			// Four category sprites, in the order distance, destroy, collect, time.
			missions.questCategorySprite = new[] { Sprite("distance"), Sprite("destroy"), Sprite("collect"), Sprite("time") };

			EnemyManager enemies = root("EnemyManager").AddComponent<EnemyManager>();
			enemies.enemyPool = enemies.transform;
			// The pool counts follow the enemy ids in EnemyNames, so three DeathBuggy, two
			// FireWall, two BossFoot, two DeathBuggyAlt and one of each other (15 in all).
			enemies.enemiesToInstantiate = new[] { 3, 2, 2, 1, 1, 1, 2, 1, 1, 1 };

			TribalDrumsManager drums = root("TribalDrumsManager").AddComponent<TribalDrumsManager>();
			drums.drums = Audio(drums.gameObject, Clip("drums", 60f), true);
			// Drum values range from 0 to 1 over a distance band of 15 to 90.
			drums.minValue = 0f;
			drums.maxValue = 1f;
			drums.minDistance = 15f;
			drums.maxDistance = 90f;

			NativeOSManager native = root("NativeOSManager").AddComponent<NativeOSManager>();
			native.notificationPhrases = new[] { "Notif0", "Notif1", "Notif2", "Notif3", "Notif4" };
			root("EveryplayManager").AddComponent<EveryplayManager>();

			UnlockableManager unlocks = root("UnlockableManager").AddComponent<UnlockableManager>();
			// The item ids are Catalog positions. Cars 35 to 40 are exactly the six cars ranked M
			// in carRarities, and gears 7, 21, 30 and 31 are the M gears Fallout, Nuke, Storm EMP
			// and Death Ray. The last number is the counter goal, e.g. wasted once for car 35 and
			// ten times for car 39.
			unlocks.unlockables = new List<UnlockableManager.Unlockable>
			{
				Unlock(GameParams.ItemType.Cars, 35, UnlockableManager.Counter.WastedTimes, 1),
				Unlock(GameParams.ItemType.Cars, 36, UnlockableManager.Counter.BustedTimes, 1),
				Unlock(GameParams.ItemType.Cars, 37, UnlockableManager.Counter.OilCollected, 50),
				Unlock(GameParams.ItemType.Cars, 38, UnlockableManager.Counter.EnemiesDestroyedInRun, 3),
				Unlock(GameParams.ItemType.Cars, 39, UnlockableManager.Counter.WastedTimes, 10),
				Unlock(GameParams.ItemType.Cars, 40, UnlockableManager.Counter.SniperDestroy, 20),
				Unlock(GameParams.ItemType.Gears, 7, UnlockableManager.Counter.SmokeSelection, 3),
				Unlock(GameParams.ItemType.Gears, 21, UnlockableManager.Counter.NitroSelection, 3),
				Unlock(GameParams.ItemType.Gears, 30, UnlockableManager.Counter.BustedTimes, 3),
				Unlock(GameParams.ItemType.Gears, 31, UnlockableManager.Counter.FlametHit, 10)
			};

			BundleManager bundles = root("BundleManager").AddComponent<BundleManager>();
			// The car and gear ids in each bundle are also Catalog positions, e.g. the first
			// bundle holds cars 1 and 2 and gear 1.
			bundles.runsBetweenOffers = 3;
			bundles.bundle = new[]
			{
				Bundle("Starter Pack", "com.furyroads.bundle1", new[] { 1, 2 }, new[] { 1 }),
				Bundle("Firepower Pack", "com.furyroads.bundle2", new[] { 3 }, new[] { 2, 4, 12 }),
				Bundle("Road Warrior Pack", "com.furyroads.bundle3", new[] { 8, 13 }, new[] { 9, 14 }),
				Bundle("Legend Pack", "com.furyroads.bundle4", new[] { 17, 20, 23 }, new[] { 3, 17 })
			};

			ScreenManager screens = root("ScreenManager").AddComponent<ScreenManager>();
			screens.canvas = canvas.transform;
			// Each screen is built as its own object under prefabs. Only the in-game screen
			// receives the camera component it needs.
			screens.inGameScreen = Screens.InGame(prefabs, sunshineCamera);
			screens.resultScreen = Screens.Result(prefabs);
			screens.shopScreen = Screens.Shop(prefabs);
			screens.settingsScreen = Screens.Settings(prefabs);
			screens.reloadScreen = Screens.Reload(prefabs);
			screens.giftScreen = Screens.Gift(prefabs);
			screens.freeGiftScreen = Screens.FreeGift(prefabs);
			screens.shareScreen = Screens.Share(prefabs);
			screens.modalPause = Screens.Pause(prefabs);
			screens.modalShare = Screens.ShareModal(prefabs);
			screens.modalBundle = Screens.Bundle(prefabs);

			// The world
			GameObject ground = root("Ground");
			ground.tag = "Terrain";
			ground.layer = 11;
			// The 5000 x 5000 ground box is centred at y -0.5, so its top surface lies at y 0.
			Box(ground, new Vector3(5000, 1, 5000), new Vector3(0, -0.5f, 0), false);
			GameObject road = root("FastRoad");
			road.tag = "Terrain";
			road.layer = 15;
			road.transform.position = new Vector3(0, 0, 500);
			// The road box's top is also at y 0. Centred at z 500 and 600 long, it spans z 200 to
			// 800 on its own layer.
			Box(road, new Vector3(12, 0.2f, 600), new Vector3(0, -0.1f, 0), false);

			// Test props are lined up ahead of spawn point 0 along +z at 40, 70, 100, 130 and 170,
			// each tagged with the kind that other code reacts to.
			Prop(root, "Fence", "Destructable", new Vector3(0, 0, 40), new Vector3(8, 2, 0.5f));
			Prop(root, "CashBarrel", "Cash", new Vector3(0, 0, 70), new Vector3(1.5f, 2, 1.5f));
			Prop(root, "ExplosiveBarrel", "Explosives", new Vector3(0, 0, 100), new Vector3(1.5f, 2, 1.5f));
			GameObject crate = Prop(root, "Crate", "Undestructable_psx", new Vector3(1, 0, 130), new Vector3(2, 2, 2));
			// Prop makes every collider a trigger, so the crate is switched back to a solid
			// collider and given a kinematic 60 mass body.
			crate.GetComponent<BoxCollider>().isTrigger = false;
			Rigidbody crateBody = crate.AddComponent<Rigidbody>();
			crateBody.mass = 60;
			crateBody.isKinematic = true;
			Prop(root, "AcidPool", "AcidPool", new Vector3(0, 0, 170), new Vector3(10, 0.5f, 20));
			root("PhysicsManager").AddComponent<PhysicsManager>();

			GameObject city = root("CityArea");
			city.transform.position = new Vector3(0, 0, 300);
			// The city trigger is 400 x 20 x 800 centred at z 300, covering z -100 to 700. The
			// same trigger instance goes to EnemyManager here and to the worm below.
			Box(city, new Vector3(400, 20, 800), Vector3.zero, true);
			AreaTrigger cityTrigger = city.AddComponent<AreaTrigger>();
			enemies.CityAreaTriggers = new[] { cityTrigger };

			GameObject wormGo = root("Worm");
			wormGo.transform.position = new Vector3(60, 0, 300);
			Worm worm = wormGo.AddComponent<Worm>();
			// The worm's body is kinematic with a trigger capsule (radius 3, height 6), and it
			// moves with a NavMeshAgent on a child at speed 35.
			worm.Rigidbody = wormGo.AddComponent<Rigidbody>();
			worm.Rigidbody.mass = 5000;
			worm.Rigidbody.isKinematic = true;
			worm.Collider = wormGo.AddComponent<CapsuleCollider>();
			worm.Collider.radius = 3;
			worm.Collider.height = 6;
			worm.Collider.isTrigger = true;
			worm.Agent = Obj("Agent", wormGo.transform).AddComponent<NavMeshAgent>();
			worm.Agent.speed = 35;
			worm.TrailClip = Audio(Obj("TrailSound", wormGo.transform), Clip("worm_trail", 5f), true);
			worm.AttackClip = Audio(Obj("AttackSound", wormGo.transform), Clip("worm_attack", 3f));
			GameObject deadly = Obj("DeadlyTrigger", wormGo.transform);
			// The deadly zone is a larger 8 x 10 x 8 trigger raised by 2 on its own child,
			// separate from the worm's capsule.
			Box(deadly, new Vector3(8, 10, 8), new Vector3(0, 2, 0), true);
			worm.DeadlyTrigger = deadly.AddComponent<DeadlyTrigger>();
			worm.Graphics = Obj("Graphics", wormGo.transform).AddComponent<Animator>();
			worm.TrailParticles = Particles("Trail", wormGo.transform);
			worm.AreaParticles = Particles("Area", wormGo.transform);
			worm.AreaTriggers = new List<AreaTrigger> { cityTrigger };
			worm.Force = 200000;

			GameObject fps = root("FPSDisplay");
			fps.AddComponent<FPSDisplay>();
			GameObject laser = root("LaserFence");
			laser.transform.position = new Vector3(-20, 0, 60);
			Mesh(laser);
			laser.AddComponent<LaserTextureMover>();
			GameObject windmill = root("Windmill");
			windmill.transform.position = new Vector3(-30, 0, 120);
			Mesh(windmill);
			windmill.AddComponent<RotationTest>();

			// Activation happens only here, after every field above is set. Objects created with
			// Obj under these roots come along with their parents.
			foreach (GameObject go in scene) go.SetActive(true);
		}

		/// <summary>
		/// Maps two-letter codes to GameManager languages for ForcedLanguage. Seven codes are
		/// defined.
		/// </summary>
		static readonly Dictionary<string, GameManager.Languages> Languages = new Dictionary<string, GameManager.Languages>
		{
			{ "en", GameManager.Languages.English }, { "es", GameManager.Languages.Spanish }, { "de", GameManager.Languages.German },
			{ "fr", GameManager.Languages.French }, { "ru", GameManager.Languages.Russian }, { "it", GameManager.Languages.Italian },
			{ "zh", GameManager.Languages.Chinese }
		};

		/// <summary>
		/// Creates a scene root through the given helper, so the prop joins the activation list.
		/// Its trigger box is centred at half its height, so the box rests on the prop's position:
		/// a height of 2 gives centre y 1.
		/// </summary>
		static GameObject Prop(Func<string, GameObject> root, string name, string tag, Vector3 position, Vector3 size)
		{
			GameObject prop = root(name);
			prop.tag = tag;
			prop.transform.position = position;
			Box(prop, size, new Vector3(0, size.y / 2, 0), true);
			Mesh(prop);
			return prop;
		}

		/// <summary>
		/// One spawn event: when the score reaches score, enemy is spawned.
		/// </summary>
		static GameManager.ScoreSpawnEvent Spawn(int score, EnemyManager.Enemy enemy)
		{
			return new GameManager.ScoreSpawnEvent { TargetScore = score, EnemyToSpawn = enemy };
		}

		/// <summary>
		/// One unlock rule: item id of the given type unlocks when counter reaches goal.
		/// </summary>
		static UnlockableManager.Unlockable Unlock(GameParams.ItemType type, int id, UnlockableManager.Counter counter, int goal)
		{
			return new UnlockableManager.Unlockable { type = type, itemId = id, counter = counter, goal = goal };
		}

		/// <summary>
		/// One purchasable bundle. The cars and gears arrays hold Catalog positions.
		/// </summary>
		static BundleManager.Bundle Bundle(string name, string id, int[] cars, int[] gears)
		{
			return new BundleManager.Bundle { name = name, bundleId = id, cars = cars, gears = gears };
		}

		/// <summary>
		/// One quest: counter is the amount to reach and prize is the reward.
		/// </summary>
		static MissionManager.Quest Q(MissionManager.QuestType type, int counter, int prize, MissionManager.QuestDifficulty difficulty)
		{
			return new MissionManager.Quest { type = type, counter = counter, prize = prize, difficulty = difficulty };
		}

		/// <summary>
		/// Returns 28 quests grouped by difficulty: 9 easy, 9 medium and 10 difficult. Each group
		/// repeats the distance, no-hit, destroy, oil and time goals with larger counters and
		/// prizes, and adds its own named enemy targets.
		/// </summary>
		static MissionManager.Quest[] Quests()
		{
			const MissionManager.QuestDifficulty E = MissionManager.QuestDifficulty.Easy, M = MissionManager.QuestDifficulty.Medium,
				D = MissionManager.QuestDifficulty.Difficult;
			return new[]
			{
				Q(MissionManager.QuestType.Distance, 100, 20, E), Q(MissionManager.QuestType.DistanceWithoutHit, 60, 25, E),
				Q(MissionManager.QuestType.DestroyEnemy, 2, 20, E), Q(MissionManager.QuestType.DestroyObject, 1, 15, E),
				Q(MissionManager.QuestType.GetBarrelExplosion, 1, 15, E), Q(MissionManager.QuestType.DestroyDeathbuggy, 1, 20, E),
				Q(MissionManager.QuestType.CollectOil, 1, 15, E), Q(MissionManager.QuestType.Time, 30, 20, E),
				Q(MissionManager.QuestType.TimeWithoutHit, 15, 25, E),
				Q(MissionManager.QuestType.Distance, 300, 40, M), Q(MissionManager.QuestType.DistanceWithoutHit, 150, 50, M),
				Q(MissionManager.QuestType.DestroyEnemy, 5, 45, M), Q(MissionManager.QuestType.DestroyFirewall, 1, 40, M),
				Q(MissionManager.QuestType.DestroyBossfoot, 1, 45, M), Q(MissionManager.QuestType.DestroyDeath2buggy, 1, 40, M),
				Q(MissionManager.QuestType.CollectOil, 3, 40, M), Q(MissionManager.QuestType.Time, 60, 40, M),
				Q(MissionManager.QuestType.TimeWithoutHit, 40, 50, M),
				Q(MissionManager.QuestType.Distance, 800, 80, D), Q(MissionManager.QuestType.DistanceWithoutHit, 400, 100, D),
				Q(MissionManager.QuestType.DestroyEnemy, 10, 90, D), Q(MissionManager.QuestType.DestroyGargantua, 1, 100, D),
				Q(MissionManager.QuestType.DestroySoundbarrier, 1, 90, D), Q(MissionManager.QuestType.DestroyPeacebringer, 1, 100, D),
				Q(MissionManager.QuestType.DestroyLeviathan, 1, 120, D), Q(MissionManager.QuestType.CollectOil, 6, 80, D),
				Q(MissionManager.QuestType.Time, 120, 80, D), Q(MissionManager.QuestType.TimeWithoutHit, 90, 100, D)
			};
		}
	}
}
