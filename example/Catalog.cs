/*
 * Holds the static tables for cars, gears and enemies and turns them into the game's item data.
 * Fill writes them into an ItemManager as parallel arrays indexed by id and builds one prefab
 * GameObject per entry under a given parent transform. In every table, an entry's position is its
 * id. The same position selects its rarity, price, bundle id, tagline and prefab, so the tables
 * must stay aligned and in order. Price, top speed and resistance are derived from rarity, and
 * CarPrefab, GearPrefab and EnemyPrefab assemble components with the helpers imported from Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using static FuryRoads.Example.Build;

namespace FuryRoads.Example
{
	/// <summary>The item catalog of the game scene: cars, gears and enemies, with their prefabs.</summary>
	public static class Catalog
	{
		/// <summary>
		/// Short aliases keep the rarity table and the G(...) rows on few lines.
		/// </summary>
		static readonly ItemManager.Rarity C = ItemManager.Rarity.Common, U = ItemManager.Rarity.Uncommon,
			R = ItemManager.Rarity.Rare, M = ItemManager.Rarity.Mysterious;

		/// <summary>
		/// A car's position here is its id everywhere: sprite "car"+i, price, bundle id and prefab.
		/// It must have exactly as many entries as carRarities (41 each), because Fill sizes every
		/// car array from this length and indexes carRarities with the same i.
		/// </summary>
		public static readonly string[] CarNames =
		{
			"Rustbucket", "Sand Crawler", "Dune Hopper", "Scrap Hauler", "Road Hog", "Wasteland Taxi", "Pickup Pete",
			"Muscle Mule", "Bone Shaker", "Desert Fox", "Tin Can", "Dust Devil", "Iron Maiden", "Grim Roller",
			"Lead Sled", "Hot Rod Hank", "Nomad", "Scavenger", "Big Rig", "Dirt Diver", "Sun Chaser", "Chrome Skull",
			"Jackal", "Buzzard", "Outlaw", "Rattler", "Warthog", "Mad Hatter", "Hellcat", "Ironclad",
			"Thunder Bus", "Night Rider", "Sand Shark", "Dread Wagon", "Boneyard", "Phantom", "Oracle",
			"Black Comet", "Mirage", "Eclipse", "Last Hope"
		};

		/// <summary>
		/// Parallel to CarNames. Fill reads each car's price, speed and resistance from this
		/// rarity, so reordering either array changes those stats.
		/// </summary>
		static readonly ItemManager.Rarity[] carRarities =
		{
			C, C, C, U, C, U, C, U, R, C, C, U, C, R, U, C, U, R, C, U,
			R, U, C, R, U, C, R, U, R, U, R, U, R, C, U, M, M, M, M, M, M
		};

		/// <summary>
		/// Reused in a cycle: car i gets tagline i % 8, so car 9 gets the second line.
		/// </summary>
		public static readonly string[] CarTaglines =
		{
			"Held together by hope", "Eats sand for breakfast", "Fast enough to flee", "Built from scrap",
			"Loud and proud", "Heavy metal on wheels", "Born in the dunes", "Nobody knows where it came from"
		};

		/// <summary>
		/// Plain record for one gear row. Fill copies some fields into ItemManager arrays, and
		/// GearPrefab copies the rest onto the GearScript of the prefab.
		/// </summary>
		public class GearDef
		{
			public string name;
			public ItemManager.Rarity rarity;
			public GearScript.Category category;
			public GearScript.SubCategory sub;
			public GearScript.GearRate rate;
			public GearScript.GearSocketPos socket;
			public int damage, protection, distance, fireRadius, fireBullets;
			public float cooldown, persistence, projectileSpeed;
		}

		/// <summary>
		/// Builds one GearDef. Arguments after rate are positional in the order distance, radius,
		/// bullets, so the Flamethrower row (8, 3, ThreeSecs, 20, 20, 3) gives damage 8, cooldown
		/// 3, distance 20, fireRadius 20 and fireBullets 3. Bullets defaults to 1, and every other
		/// optional value defaults to zero.
		/// </summary>
		static GearDef G(string name, ItemManager.Rarity rarity, GearScript.Category cat, GearScript.SubCategory sub, GearScript.GearSocketPos socket,
			int damage, float cooldown, GearScript.GearRate rate = GearScript.GearRate.NA, int distance = 0, int radius = 0, int bullets = 1,
			float persistence = 0, float projectileSpeed = 0, int protection = 0)
		{
			return new GearDef
			{
				name = name, rarity = rarity, category = cat, sub = sub, socket = socket, damage = damage, cooldown = cooldown, rate = rate,
				distance = distance, fireRadius = radius, fireBullets = bullets, persistence = persistence, projectileSpeed = projectileSpeed, protection = protection
			};
		}

		/// <summary>
		/// Local aliases for the category and socket enums, used only to shorten the rows below.
		/// </summary>
		const GearScript.Category Contact = GearScript.Category.Contact, Drop = GearScript.Category.Drop,
			Fire = GearScript.Category.Fire, Trigger = GearScript.Category.Trigger;
		const GearScript.GearSocketPos Front = GearScript.GearSocketPos.Front, Rear = GearScript.GearSocketPos.Rear,
			Center = GearScript.GearSocketPos.Center, SideL = GearScript.GearSocketPos.SideL;

		// Index 5 is the gear every player starts with, 8 smoke, 11 nitro, 21 nuclear.
		public static readonly GearDef[] Gears =
		{
			G("Spiked Ram", C, Contact, GearScript.SubCategory.NA, Front, 20, 0, protection: 50),
			G("Laser Beam", U, Fire, GearScript.SubCategory.Laser, Front, 15, 3, GearScript.GearRate.OneSec, 40),
			G("Rocket Pod", C, Fire, GearScript.SubCategory.RPGLauncher, Center, 60, 4, GearScript.GearRate.SingleShot, 45, projectileSpeed: 1.2f),
			G("Sniper Rifle", R, Fire, GearScript.SubCategory.SniperRifle, Front, 40, 4, GearScript.GearRate.SingleShot, 60),
			G("Flamethrower", U, Fire, GearScript.SubCategory.Flamethrower, Front, 8, 3, GearScript.GearRate.ThreeSecs, 20, 20, 3),
			G("Twin SMG", C, Fire, GearScript.SubCategory.SMG, Front, 10, 2, GearScript.GearRate.OneSec, 35, 10, 2),
			G("Oil Slick", C, Drop, GearScript.SubCategory.Oil, Rear, 0, 4, persistence: 6),
			G("Fallout", M, Drop, GearScript.SubCategory.Fallout, Rear, 5, 5, persistence: 5),
			G("Smoke Screen", U, Drop, GearScript.SubCategory.Smoke, Rear, 0, 5, persistence: 5),
			G("Mine Layer", R, Drop, GearScript.SubCategory.Mines, Rear, 60, 4, persistence: 10),
			G("Nitroglycerin", C, Drop, GearScript.SubCategory.Barrel, Center, 80, 5, persistence: 3),
			G("Nitro", C, Trigger, GearScript.SubCategory.Nitro, Rear, 0, 6),
			G("Shotgun", U, Fire, GearScript.SubCategory.Shotgun, Front, 12, 2, GearScript.GearRate.SingleShot, 25, 30, 5),
			G("Water Cannon", C, Fire, GearScript.SubCategory.Waterlauncher, Front, 6, 3, GearScript.GearRate.ThreeSecs, 25),
			G("EMP", R, Trigger, GearScript.SubCategory.EMP, Center, 60, 0),
			G("Road Spikes", C, Drop, GearScript.SubCategory.NA, Rear, 20, 4, persistence: 6),
			G("Armor Plates", U, Contact, GearScript.SubCategory.NA, Center, 0, 0, protection: 150),
			G("Heavy Laser", R, Fire, GearScript.SubCategory.Laser, Front, 25, 4, GearScript.GearRate.ThreeSecs, 45),
			G("Bazooka", U, Fire, GearScript.SubCategory.RPGLauncher, Center, 90, 5, GearScript.GearRate.SingleShot, 50, projectileSpeed: 2f),
			G("Gatling", R, Fire, GearScript.SubCategory.SMG, Front, 14, 2, GearScript.GearRate.ThreeSecs, 35, 12, 3),
			G("Twin Flamers", R, Fire, GearScript.SubCategory.Flamethrower, Front, 12, 3, GearScript.GearRate.ThreeSecs, 22, 30, 4),
			G("Nuke", M, Trigger, GearScript.SubCategory.Nuclear, Center, 200, 0),
			G("Side Cannon", C, Fire, GearScript.SubCategory.Shotgun, SideL, 10, 3, GearScript.GearRate.SingleShot, 25, 20, 3),
			G("Toxic Drops", U, Drop, GearScript.SubCategory.Fallout, Rear, 8, 5, persistence: 6),
			G("Claymores", U, Drop, GearScript.SubCategory.Mines, Rear, 80, 5, persistence: 12),
			G("Super Nitro", R, Trigger, GearScript.SubCategory.Nitro, Rear, 0, 4),
			G("Fire Hose", U, Fire, GearScript.SubCategory.Waterlauncher, Front, 10, 3, GearScript.GearRate.ThreeSecs, 30),
			G("Bulldozer Blade", R, Contact, GearScript.SubCategory.NA, Front, 40, 0, protection: 80),
			G("Black Smoke", C, Drop, GearScript.SubCategory.Smoke, Rear, 0, 4, persistence: 6),
			G("Grease Gun", U, Drop, GearScript.SubCategory.Oil, Rear, 0, 3, persistence: 8),
			G("Storm EMP", M, Trigger, GearScript.SubCategory.EMP, Center, 60, 0),
			G("Death Ray", M, Fire, GearScript.SubCategory.Laser, Front, 40, 3, GearScript.GearRate.FiveSecs, 50),
			G("Powder Kegs", R, Drop, GearScript.SubCategory.Barrel, Center, 120, 6, persistence: 4),
			G("Marksman", U, Fire, GearScript.SubCategory.SniperRifle, Front, 50, 5, GearScript.GearRate.SingleShot, 70)
		};

		/// <summary>
		/// Cycled like the car taglines: gear i gets line i % 7, so gear 7 gets the first line
		/// again.
		/// </summary>
		public static readonly string[] GearTaglines =
		{
			"Hurts more than it looks", "Leave them behind", "Aim for the wheels", "Say hello from afar",
			"Nothing personal", "A gift for followers", "Handle with care"
		};

		/// <summary>
		/// The position is the enemy id. EnemyPrefab switches on it and indexes enemySpeeds and
		/// enemyResistances with it, and both of those arrays have the same 10 entries.
		/// </summary>
		public static readonly string[] EnemyNames =
		{
			"DeathBuggy", "FireWall", "BossFoot", "Gargantua", "SoundBarrier", "PeaceBringer", "DeathBuggyAlt", "Leviathan", "Helicopter", "Man"
		};

		/// <summary>
		/// Car 0 gets no id, and every other car gets a fixed prefix plus a two-digit index, so car
		/// 7 ends in "07".
		/// </summary>
		public static string CarBundleId(int i) { return i == 0 ? "" : "com.furyroads.car" + i.ToString("00"); }
		/// <summary>
		/// Gears 0 and 5 get no id. Fill treats an empty id as a free gear, so these two are the
		/// only gears priced Free.
		/// </summary>
		public static string GearBundleId(int i) { return i == 0 || i == 5 ? "" : "com.furyroads.gear" + i.ToString("00"); }

		/// <summary>
		/// Fills every car, gear and enemy array of the ItemManager, each sized from the tables
		/// above. It also creates all prefabs under prefabs. rocketPrefab goes to the enemy RPG
		/// gears and playerRocket to the player RPG gears.
		/// </summary>
		public static void Fill(ItemManager items, Transform prefabs, GameObject rocketPrefab, GameObject playerRocket)
		{
			int cars = CarNames.Length, gears = Gears.Length;
			items.carNum = cars;
			items.gearNum = gears;
			items.carSprite = Enumerable.Range(0, cars).Select(i => Sprite("car" + i)).ToArray();
			items.carName = CarNames;
			items.carRarity = carRarities;
			// Car 0 is free. Every other car's price is one step above the numeric value of its
			// rarity, so a rarity whose value is 2 gives (Price)3.
			items.carPrice = Enumerable.Range(0, cars).Select(i => i == 0 ? ItemManager.Price.Free : (ItemManager.Price)(1 + (int)carRarities[i])).ToArray();
			items.carTagline = Enumerable.Range(0, cars).Select(i => CarTaglines[i % CarTaglines.Length]).ToArray();
			items.carGift = new bool[cars];
			// The purchase id is simply the index.
			items.carPurchaseId = Enumerable.Range(0, cars).ToArray();
			items.carIosBundleId = Enumerable.Range(0, cars).Select(CarBundleId).ToArray();
			// Speed grows by 3 per rarity step from a base of 36. A rarity whose numeric value is
			// 2 gives 42.
			items.carSpeed = Enumerable.Range(0, cars).Select(i => 36 + (int)carRarities[i] * 3).ToArray();
			items.carAgility = Enumerable.Repeat(3, cars).ToArray();
			items.carSuspensions = Enumerable.Repeat(3, cars).ToArray();
			items.carTraction = Enumerable.Repeat(3, cars).ToArray();
			items.carAcceleration = Enumerable.Repeat(3, cars).ToArray();
			// Resistance grows by 60 per rarity step from 300, so the same rarity value 2 gives
			// 420.
			items.carResistance = Enumerable.Range(0, cars).Select(i => 300 + (int)carRarities[i] * 60).ToArray();
			// carSpeed and carResistance must be filled before this line, because CarPrefab reads
			// both arrays for car i.
			items.carMesh = Enumerable.Range(0, cars).Select(i => CarPrefab(i, prefabs, items.carSpeed[i], items.carResistance[i])).ToArray();

			items.gearSprite = Enumerable.Range(0, gears).Select(i => Sprite("gear" + i)).ToArray();
			items.gearName = Gears.Select(g => g.name).ToArray();
			items.gearRarity = Gears.Select(g => g.rarity).ToArray();
			// The Free check goes through GearBundleId, so the free gears are exactly those with
			// no bundle id (0 and 5). The others follow the same rarity-plus-one rule as cars.
			items.gearPrice = Enumerable.Range(0, gears).Select(i => GearBundleId(i) == "" ? ItemManager.Price.Free : (ItemManager.Price)(1 + (int)Gears[i].rarity)).ToArray();
			items.gearTagline = Enumerable.Range(0, gears).Select(i => GearTaglines[i % GearTaglines.Length]).ToArray();
			items.gearGift = new bool[gears];
			items.gearPurchaseId = Enumerable.Range(0, gears).ToArray();
			items.gearIosBundleId = Enumerable.Range(0, gears).Select(GearBundleId).ToArray();
			items.gearDamage = Gears.Select(g => g.damage).ToArray();
			// gearRate, gearDamageType and gearSocketPos are NA for every entry in ItemManager.
			// The real per-gear rate and socket are set on each prefab's GearScript in GearPrefab.
			items.gearRate = Gears.Select(g => ItemManager.GearRate.NA).ToArray();
			items.gearDamageType = Gears.Select(g => ItemManager.GearDamageType.NA).ToArray();
			items.gearActivationDist = Gears.Select(g => g.distance).ToArray();
			items.gearProtection = Gears.Select(g => g.protection).ToArray();
			// The cast truncates the float cooldown, so 2.5 would become 2. All current cooldowns
			// are whole numbers.
			items.gearCooldown = Gears.Select(g => (int)g.cooldown).ToArray();
			items.gearSocketPos = Gears.Select(g => ItemManager.GearSocketPos.NA).ToArray();
			items.gearMesh = Enumerable.Range(0, gears).Select(i => GearPrefab(Gears[i], i, prefabs, playerRocket)).ToArray();

			items.enemyCarName = EnemyNames;
			items.enemyCarMesh = Enumerable.Range(0, EnemyNames.Length).Select(i => EnemyPrefab(i, prefabs, rocketPrefab)).ToArray();
		}

		/// <summary>
		/// Adds four wheel children and stores their WheelColliders in the controller. Their order
		/// is front-left, front-right, rear-left, rear-right, because +z is forward and -x is left.
		/// The indexing assumes controller.m_WheelColliders already has at least four slots.
		/// </summary>
		static void Wheels(GameObject car, CarController controller)
		{
			Vector3[] at = { new Vector3(-1, 0.4f, 1.4f), new Vector3(1, 0.4f, 1.4f), new Vector3(-1, 0.4f, -1.4f), new Vector3(1, 0.4f, -1.4f) };
			for (int w = 0; w < 4; w++)
			{
				GameObject wheel = Obj("Wheel" + w, car.transform, at[w]);
				controller.m_WheelColliders[w] = wheel.AddComponent<WheelCollider>();
				wheel.AddComponent<WheelEffects>();
			}
		}

		static GameObject CarPrefab(int i, Transform prefabs, float speed, int resistance)
		{
			// Builds a player car at the prefabs root with tag "Player", layer 8 and a 1000 mass
			// rigidbody.
			GameObject car = Obj(CarNames[i], prefabs);
			car.tag = "Player";
			car.layer = 8;
			Rigidbody rb = car.AddComponent<Rigidbody>();
			rb.mass = 1000;
			// The 2 x 1.5 x 4 body box is centred at y 0.75, so its bottom sits at the car's
			// origin and its top at 1.5.
			Box(car, new Vector3(2, 1.5f, 4), new Vector3(0, 0.75f, 0), false);
			CarController controller = car.AddComponent<CarController>();
			// Top speed comes from Fill's derived carSpeed. Torque and suspension distance are the
			// same for every car.
			controller.m_Topspeed = speed;
			controller.m_FullTorqueOverAllWheels = 12000;
			controller.suspensionsDistance = 0.05f;
			car.AddComponent<CarUserControl>();
			CarScript script = car.AddComponent<CarScript>();
			script.carResistance = resistance;
			GameObject mesh = Obj("Mesh", car.transform);
			Mesh(mesh);
			script.carMesh = mesh;
			// The sockets sit just outside the body box: the box's half-length is 2 and the
			// front/rear sockets are at ±2.2, its half-width is 1 and the side sockets are at
			// ±1.2.
			Obj("FrontSocket", car.transform, new Vector3(0, 0.5f, 2.2f));
			Obj("SideSocketL", car.transform, new Vector3(-1.2f, 0.5f, 0));
			Obj("SideSocketR", car.transform, new Vector3(1.2f, 0.5f, 0));
			Obj("RearSocket", car.transform, new Vector3(0, 0.5f, -2.2f));
			Wheels(car, controller);
			return car;
		}

		/// <summary>
		/// Creates the object a Drop gear leaves behind. Barrel gears get a solid 1 x 1 x 1 box
		/// with a 50 mass rigidbody and GearDropPhysics. All other drops get a flat 3 x 1 x 3
		/// trigger at the origin with GearDrop and no rigidbody.
		/// </summary>
		static GameObject DropPrefab(string name, Transform prefabs, bool physics)
		{
			GameObject drop = Obj(name, prefabs);
			Mesh(drop);
			if (physics)
			{
				drop.AddComponent<Rigidbody>().mass = 50;
				Box(drop, new Vector3(1, 1, 1), new Vector3(0, 0.5f, 0), false);
				drop.AddComponent<GearDropPhysics>();
			}
			else
			{
				Box(drop, new Vector3(3, 1, 3), Vector3.zero, true);
				drop.AddComponent<GearDrop>();
			}
			return drop;
		}

		/// <summary>
		/// Builds one player gear prefab named by index and name. It copies the GearDef onto a
		/// GearScript, then adds the effect objects that match the gear's category.
		/// </summary>
		static GameObject GearPrefab(GearDef def, int i, Transform prefabs, GameObject playerRocket)
		{
			GameObject gear = Obj("Gear" + i + " " + def.name, prefabs);
			GearScript gs = gear.AddComponent<GearScript>();
			gs.category = def.category;
			gs.subCategory = def.sub;
			gs.gearRate = def.rate;
			gs.gearSocketPos = def.socket;
			gs.damage = def.damage;
			gs.protection = def.protection;
			// Drop gears always get a distance of 30, whatever value their row holds.
			gs.distance = def.category == GearScript.Category.Drop ? 30 : def.distance;
			gs.cooldown = def.cooldown;
			gs.fireRadius = def.fireRadius;
			gs.fireBullets = def.fireBullets;
			gs.persistence = def.persistence;
			gs.projectileSpeed = def.projectileSpeed;
			// Each gear's sound comes from the clip "gear"+i, so the clip follows the gear's
			// position in the table.
			gs.sound = Audio(gear, Clip("gear" + i, 2f), true);
			switch (def.category)
			{
				case GearScript.Category.Contact:
					// Contact gears get a trigger box spanning z 0 to 1, with the Socket child one
					// unit behind at z -1.
					Obj("Socket", gear.transform, new Vector3(0, 0, -1));
					Box(gear, new Vector3(2.4f, 1, 1), new Vector3(0, 0.5f, 0.5f), true);
					Mesh(gear);
					break;
				case GearScript.Category.Fire:
					// The fire branches split on subCategory. Laser gets a LineRenderer beam plus
					// charge particles. Sniper gets flash particles plus a LineRenderer trail. RPG
					// reuses the shared playerRocket object as its particle, so Rocket Pod and
					// Bazooka point at the same object. Any other fire gear gets a single "Fire"
					// particle child.
					if (def.sub == GearScript.SubCategory.Laser)
					{
						gs.particle = Obj("Beam", gear.transform);
						gs.particle.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Laser"));
						gs.secondParticle = Particles("Charge", gear.transform).gameObject;
					}
					else if (def.sub == GearScript.SubCategory.SniperRifle)
					{
						gs.particle = Particles("Flash", gear.transform).gameObject;
						gs.secondParticle = Obj("Trail", gear.transform);
						gs.secondParticle.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Trail"));
					}
					else if (def.sub == GearScript.SubCategory.RPGLauncher)
					{
						gs.particle = playerRocket;
						gs.secondParticle = Particles("Rocket", gear.transform).gameObject;
					}
					else
					{
						gs.particle = Particles("Fire", gear.transform).gameObject;
					}
					break;
				case GearScript.Category.Drop:
					// The drop object is a separate prefab under prefabs rather than a child of
					// the gear, and only Barrel drops are physical.
					gs.particle = DropPrefab(def.name + " Drop", prefabs, def.sub == GearScript.SubCategory.Barrel);
					break;
				case GearScript.Category.Trigger:
					// Among trigger gears only Nitro gets a particle. EMP and Nuclear gears leave
					// particle unset.
					if (def.sub == GearScript.SubCategory.Nitro) gs.particle = Particles("Flames", gear.transform).gameObject;
					break;
			}
			return gear;
		}

		/// <summary>
		/// Indexed by enemy id and kept parallel to EnemyNames. Id 9 is the slow, fragile one
		/// (speed 4, resistance 5).
		/// </summary>
		static readonly int[] enemySpeeds = { 45, 42, 40, 30, 44, 42, 46, 38, 30, 4 };
		static readonly int[] enemyResistances = { 60, 90, 120, 300, 110, 150, 60, 320, 100, 5 };

		/// <summary>
		/// Adds a weapon child at (0, 0.5, 0) on an enemy. Rate is OneSec and persistence is 8 for
		/// every enemy gear. A null particle is replaced by a new "Fire" particle child, so only
		/// RPG and mine gears pass an existing object.
		/// </summary>
		static GameObject EnemyGear(GameObject enemy, string name, EnemyGearScript.SubCategory sub, int damage, int distance, float cooldown,
			int radius, int bullets, GameObject particle)
		{
			GameObject gear = Obj(name, enemy.transform, new Vector3(0, 0.5f, 0));
			EnemyGearScript eg = gear.AddComponent<EnemyGearScript>();
			eg.subCategory = sub;
			eg.gearRate = EnemyGearScript.GearRate.OneSec;
			eg.damage = damage;
			eg.distance = distance;
			eg.cooldown = cooldown;
			eg.fireRadius = radius;
			eg.fireBullets = bullets;
			eg.persistence = 8;
			eg.sound = Audio(gear, Clip(name, 2f), true);
			eg.particle = particle ?? Particles("Fire", gear.transform).gameObject;
			eg.secondParticle = Particles("Warning", gear.transform).gameObject;
			return gear;
		}

		/// <summary>
		/// Creates a trigger-box explosive with no mesh. It serves as the mine left by enemy 5 and
		/// the bomb dropped by enemy 8.
		/// </summary>
		static GameObject ExplosiveDrop(string name, Transform prefabs, Vector3 size, int damage, float persistence)
		{
			GameObject drop = Obj(name, prefabs);
			Box(drop, size, Vector3.zero, true);
			EnemyGearDrop gearDrop = drop.AddComponent<EnemyGearDrop>();
			gearDrop.damage = damage;
			gearDrop.persistence = persistence;
			gearDrop.explosion = true;
			return drop;
		}

		/// <summary>
		/// Builds enemy id as a car body under the prefabs root. The switch below then adds that
		/// id's weapons or replaces its driving: id 3 gets no weapon, 8 becomes a flyer and 9
		/// becomes a walker.
		/// </summary>
		static GameObject EnemyPrefab(int id, Transform prefabs, GameObject rocketPrefab)
		{
			GameObject enemy = Obj(EnemyNames[id], prefabs);
			enemy.tag = "Enemy";
			enemy.layer = 9;
			Rigidbody rb = enemy.AddComponent<Rigidbody>();
			// Id 9 is light (80) and id 3 is heavy (3000). All others weigh 1000.
			rb.mass = id == 9 ? 80 : id == 3 ? 3000 : 1000;
			// Id 9 gets a thin 0.8 x 1.8 x 0.8 box instead of the car body. The returned collider
			// is kept because ids 8 and 9 change it later.
			BoxCollider box = Box(enemy, id == 9 ? new Vector3(0.8f, 1.8f, 0.8f) : new Vector3(2, 1.5f, 4), new Vector3(0, 0.75f, 0), false);
			enemy.AddComponent<AudioSource>();
			CarController controller = enemy.AddComponent<CarController>();
			controller.m_Topspeed = enemySpeeds[id];
			// Id 9 gets 400 torque and a start thrust of 2 instead of 15000 and 20, which matches
			// its low top speed of 4.
			controller.m_FullTorqueOverAllWheels = id == 9 ? 400 : 15000;
			CarAIControl ai = enemy.AddComponent<CarAIControl>();
			EnemyCar car = enemy.AddComponent<EnemyCar>();
			car.carResistance = enemyResistances[id];
			car.carStartThrust = id == 9 ? 2 : 20;
			GameObject mesh = Obj("Mesh", enemy.transform);
			Mesh(mesh);
			car.carMesh = mesh;
			// Wheels are added to every enemy, including the flying and walking ones.
			Wheels(enemy, controller);

			switch (id)
			{
				case 0:
				// Ids 0 and 6 share the same SMG setup.
				case 6:
					car._enemyGear = EnemyGear(enemy, "SMG", EnemyGearScript.SubCategory.SMG, 4, 25, 2, 10, 2, null);
					break;
				case 1:
					car._enemyGear = EnemyGear(enemy, "Flamethrower", EnemyGearScript.SubCategory.Flamethrower, 3, 15, 3, 20, 3, null);
					break;
				case 2:
					car._enemyGear = EnemyGear(enemy, "RPG", EnemyGearScript.SubCategory.RPGLauncher, 40, 40, 5, 0, 1, rocketPrefab);
					break;
				case 4:
					car._enemyGear = EnemyGear(enemy, "Shotgun", EnemyGearScript.SubCategory.Shotgun, 5, 20, 3, 30, 4, null);
					break;
				// Id 5 carries two gears: a mine layer whose particle is a new EnemyMine drop, and
				// a second SMG. Its mine's damage 40 matches the gear's damage.
				case 5:
					GameObject mine = ExplosiveDrop("EnemyMine", prefabs, new Vector3(2, 1, 2), 40, 10);
					car._enemyGear = EnemyGear(enemy, "Mines", EnemyGearScript.SubCategory.Mines, 40, 40, 4, 0, 1, mine);
					car._secondEnemyGear = EnemyGear(enemy, "SMG", EnemyGearScript.SubCategory.SMG, 4, 25, 2, 10, 2, null);
					break;
				case 7:
					car._enemyGear = EnemyGear(enemy, "RPG", EnemyGearScript.SubCategory.RPGLauncher, 50, 45, 4, 0, 1, rocketPrefab);
					car._secondEnemyGear = EnemyGear(enemy, "Flamethrower", EnemyGearScript.SubCategory.Flamethrower, 4, 15, 3, 20, 3, null);
					break;
				case 8:
					// The helicopter disables the wheel controller and AI and moves through a
					// NavMeshAgent on a child instead. Gravity is off, and the collider and mesh
					// are raised together to y 8 so the body floats above the ground.
					controller.enabled = false;
					ai.enabled = false;
					FlyingVeichle heli = enemy.AddComponent<FlyingVeichle>();
					heli.Agent = Obj("Agent", enemy.transform).AddComponent<NavMeshAgent>();
					heli.Agent.speed = 50;
					heli.Rigidbody = rb;
					rb.useGravity = false;
					heli.Graphics = mesh;
					heli.Force = 60000;
					box.center = new Vector3(0, 8, 0);
					mesh.transform.localPosition = box.center;
					DropItem dropper = enemy.AddComponent<DropItem>();
					// The helicopter also gets a DropItem whose prefab is a 3 x 2 x 3 bomb with
					// damage 30 and persistence 4.
					dropper.Prefab = ExplosiveDrop("HeliBomb", prefabs, new Vector3(3, 2, 3), 30, 4);
					break;
				case 9:
					// Id 9 gets a Man component that uses the EnemyCar, the physics box and a
					// separate Graphics child, plus a one-shot scream sound.
					Man man = enemy.AddComponent<Man>();
					man.Car = car;
					man.Graphics = Obj("Graphics", enemy.transform);
					man.Death = Audio(Obj("Death", enemy.transform), Clip("scream", 1f));
					man.PhysicCollider = box;
					break;
			}
			return enemy;
		}
	}
}
