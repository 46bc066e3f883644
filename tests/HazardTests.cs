/*
 * Exercises hazards, enemy attacks and gear effects by starting a run with Play.Start, driving it
 * with tap and wait commands, then placing objects or setting fields directly and advancing time
 * with Host.Wait, Play.Until or Engine.Step. Gear tests seed PlayerPrefs through WithGear, so the
 * run begins with a chosen active gear. Assertions read singleton state such as
 * GameManager.Instance and CarScript.Instance, so each check depends on the frames stepped before
 * it. Exists and Play.All skip inactive objects, so deactivated pooled copies never satisfy a
 * wait.
 */
using System.Collections.Generic;
using System.Linq;
using FuryRoads.Example;
using UnityEngine;
using Xunit;

namespace FuryRoads.Tests
{
	/// <summary>Hazards, the other enemies and the gear effects, met in runs from the start.</summary>
	public class HazardTests
	{
		/// <summary>
		/// Builds the PlayerPrefs seed for Play.Start. WithGear(6) gives GearsOwned "0,5,6" and
		/// ActiveGear "6". Passing 0 or 5 puts a duplicate id in the owned list.
		/// </summary>
		static Dictionary<string, string> WithGear(int gear)
		{
			return new Dictionary<string, string> { { "GearsOwned", "0,5," + gear }, { "ActiveGear", gear.ToString() } };
		}

		/// <summary>
		/// Matches the exact object name, including the "(Clone)" suffix Unity gives instantiated
		/// copies, and ignores inactive objects.
		/// </summary>
		static bool Exists(string name) { return Engine.AllObjects.Any(o => o.name == name && o.activeInHierarchy); }

		[Fact]
		public void AcidPoolDamagesTheCarEachSecondAndTheWormHuntsAStarredPlayerInTheCity()
		{
			Play.Start();
			Play.Do("tap StartGame", "wait 0.5");
			Worm worm = Play.Find<Worm>();
			// The worm must not be trailing before any stars are earned.
			Assert.False(worm.TrailClip.isPlaying);
			// The stars are checked without stepping a frame, so a score assignment takes effect
			// immediately; the score is raised in three steps to 100.
			GameManager.Instance.playerScore = 30;
			GameManager.Instance.playerScore = 60;
			GameManager.Instance.playerScore = 100;
			Assert.Equal(3, GameManager.Instance.playerStars);
			// Gives the worm up to 2 seconds to start its trail and leave kinematic mode once the
			// player has three stars.
			Play.Until(() => worm.TrailClip.isPlaying && !worm.Rigidbody.isKinematic, 2, "the worm to follow");

			int damage = GameManager.Instance.carDamage;
			// The car is stopped and placed 0.1 above the pool so it stays inside it. The 2.5
			// second wait spans at least two per-second ticks, so damage must rise by at least 2 ×
			// acidPoolDamage.
			CarScript.Instance.CarStop();
			CarScript.Instance.transform.position = GameObject.Find("AcidPool").transform.position + Vector3.up * 0.1f;
			Host.Wait(2.5f);
			Assert.True(InGameScreen.Instance.showRadiactiveIcon);
			Assert.Equal(0.2f, SfxManager.Instance.radioactiveArea.volume);
			Assert.True(CarScript.Instance.falloutSmokeParticle.activeSelf);
			Assert.True(GameManager.Instance.carDamage >= damage + 2 * GameParams.acidPoolDamage);
		}

		[Fact]
		public void HelicopterDropsBombsPedestriansDieAndArmedEnemiesShoot()
		{
			Play.Start();
			Play.Do("tap StartGame", "wait 0.5");
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.Helicopter);
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.Man);
			Play.Until(() => Exists("HeliBomb(Clone)"), 5, "a bomb from the helicopter");
			GameObject bomb = Engine.AllObjects.First(o => o.name == "HeliBomb(Clone)" && o.activeInHierarchy);
			int damage = GameManager.Instance.carDamage;
			Transform car = CarScript.Instance.transform;
			// Puts the car at ground height, 8 units behind the bomb along the car's forward axis,
			// so the car reaches the bomb. `!bomb` turns true once Unity destroys the bomb object.
			car.position = new Vector3(bomb.transform.position.x, 0, bomb.transform.position.z) - car.forward * 8;
			Play.Until(() => !bomb, 1, "the car to drive into the bomb");
			Assert.True(GameManager.Instance.carDamage >= damage + 30);
			EnemyCar man = Play.All<EnemyCar>().Single(e => e.GetComponent<Man>() != null);
			int score = GameManager.Instance.playerScore;
			// The first overkill hides the man's graphics and starts his death effect. After that
			// effect is stopped, a second overkill must not restart it. The kill must pay at least
			// 5 points.
			man.carDamage += 1000;
			Assert.False(man.GetComponent<Man>().Graphics.activeSelf);
			Assert.True(man.GetComponent<Man>().Death.isPlaying);
			man.GetComponent<Man>().Death.Stop();
			man.carDamage += 1000;
			Assert.False(man.GetComponent<Man>().Death.isPlaying);
			Assert.True(GameManager.Instance.playerScore >= score + 5);
			Play.Until(() => Play.All<EnemyGearScript>().Any(g => g.particle.activeSelf), 30, "an enemy weapon to fire");

			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.BossFoot);
			Play.Until(() => Exists("Rocket(Clone)"), 15, "a rocket from the enemy");
			GameObject rocket = Engine.AllObjects.First(o => o.name == "Rocket(Clone)" && o.activeInHierarchy);
			damage = GameManager.Instance.carDamage;
			CarScript.Instance.CarStop();
			// Places the stopped car 6 units ahead of the rocket along the rocket's facing. A hit
			// is detected when the rocket is reparented under the car, which must cost at least 40
			// damage.
			car.position = new Vector3(rocket.transform.position.x, car.position.y, rocket.transform.position.z) + rocket.transform.forward * 6;
			Play.Until(() => rocket.transform.parent == car, 1, "the rocket to hit the car");
			Assert.True(GameManager.Instance.carDamage >= damage + 40);
		}

		[Fact]
		public void PlayerGearDropsFiresAndBoostsWithNitro()
		{
			// Each Play.Start reloads the game with a different active gear: 6 must drop oil, 2
			// must fire rockets and 11 must act as nitro.
			Play.Start(prefs: WithGear(6));
			Play.Do("tap StartGame");
			Play.Until(() => Exists("Oil Slick Drop(Clone)"), 30, "an oil drop");

			Play.Start(prefs: WithGear(2));
			Play.Do("tap StartGame");
			Play.Until(() => Exists("PlayerRocket(Clone)"), 30, "a rocket");

			Play.Start(prefs: WithGear(11));
			Play.Do("tap StartGame", "wait 0.5");
			float top = CarScript.Instance.carController.m_Topspeed;
			Assert.Equal(1, UnlockableManager.Instance.nitroSelection);
			// The nitro passes once top speed exceeds 1.5 × the speed read at the start of the
			// run, within 8 seconds.
			Play.Until(() => CarScript.Instance.carController.m_Topspeed > top * 1.5f, 8, "the nitro");
		}

		[Fact]
		public void GearAimsAtTheClosestLivingEnemyThatCanBeStoppedAgainAfterAStop()
		{
			Play.Start(prefs: WithGear(16));
			Play.Do("tap StartGame", "wait 0.5");
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
			// The test waits for carId 0 and then carId 1, so the two enemies can be told apart by
			// id.
			Play.Until(() => Play.All<EnemyCar>().Any(e => e.carId == 0), 5, "the first enemy");
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.FireWall);
			Play.Until(() => Play.All<EnemyCar>().Any(e => e.carId == 1), 5, "the second enemy");
			Host.Wait(0.1f);
			EnemyCar dead = Play.All<EnemyCar>().Single(e => e.carId == 0), alive = Play.All<EnemyCar>().Single(e => e.carId == 1);
			Transform car = CarScript.Instance.transform;
			// The dead enemy is placed 6 units to the side and the living one 40 units away, so
			// the closest-enemy search must skip the dead one even though it is nearer.
			dead.carDamage += 1000;
			dead.transform.position = car.position + car.right * 6;
			alive.transform.position = car.position + car.right * 40;
			Assert.Same(alive.gameObject, EnemyManager.Instance.ClosestEnemyFromPlayer());

			// The 1.6 second wait outlasts the first 1.5 second stop. A second StopFor must then
			// freeze the enemy again, so constraints are still set 0.5 seconds later.
			alive.StopFor(1.5f);
			Host.Wait(1.6f);
			alive.StopFor(1.5f);
			Host.Wait(0.5f);
			Assert.NotEqual(RigidbodyConstraints.None, alive.GetComponent<Rigidbody>().constraints);
		}

		[Fact]
		public void APiercingSniperShotStopsEachEnemyItHitsAndItsTraceRunsAlongTheShot()
		{
			Play.Start(prefs: WithGear(3));
			GearScript rifle = GearScript.Instance;
			// Penetrate is set before the run starts.
			rifle.penetrate = true;
			Play.Do("tap StartGame", "wait 0.5");
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.FireWall);
			Play.Until(() => Play.All<EnemyCar>().Count() == 2, 5, "two enemies");
			EnemyCar[] row = Play.All<EnemyCar>().OrderBy(e => e.carId).ToArray();
			Transform car = CarScript.Instance.transform;
			LineRenderer trace = rifle.secondParticle.GetComponent<LineRenderer>();
			// Each frame, for at most 12 seconds, the two enemies are held 10 and 18 units ahead
			// of the car until the trace's end point leaves zero.
			for (float t = 0; t < 12 && trace.positions[1] == Vector3.zero; t += Host.FrameTime)
			{
				row[0].transform.position = car.position + car.forward * 10;
				row[1].transform.position = car.position + car.forward * 18;
				GameManager.Instance.playerScore = 0; // no other spawns: the row is the nearest target
				Engine.Step(Host.FrameTime);
			}
			// The farther enemy must be stopped too, so the shot went on past the first. The trace
			// end must lie 100 to 140 units from the car.
			Assert.NotEqual(RigidbodyConstraints.None, row[1].GetComponent<Rigidbody>().constraints);
			Assert.InRange((trace.positions[1] - car.position).magnitude, 100f, 140f);
		}

		[Fact]
		public void ARocketPushesWhatItHitsAwayFromItselfAndFliesAsFarAtAnyFrameRate()
		{
			Play.Start(prefs: WithGear(2));
			Play.Do("tap StartGame", "wait 0.5");
			// The active gear's particle object serves as the rocket prefab for both parts of this
			// test.
			GameObject prefab = GearScript.Instance.particle;
			EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
			Play.Until(() => Play.All<EnemyCar>().Any(), 5, "an enemy");
			EnemyCar enemy = Play.All<EnemyCar>().First();
			Rigidbody body = enemy.GetComponent<Rigidbody>();
			Assert.True(enemy.transform.position.magnitude > 100);
			// The rocket starts 5 units ahead of the enemy along its velocity and 0.5 up, then
			// turns to face the enemy. Setting `move.tag` sets the tag of the rocket's GameObject.
			GameObject rocket = Object.Instantiate(prefab, enemy.transform.position + body.velocity.normalized * 5 + Vector3.up * 0.5f, Quaternion.identity);
			rocket.transform.LookAt(enemy.transform.position + Vector3.up * 0.5f);
			GearMoveTowardsPlayer move = rocket.GetComponent<GearMoveTowardsPlayer>();
			move.speed = 1.2f;
			move.tag = "Enemy";
			rocket.SetActive(true);
			Vector3 before = body.velocity;
			// Up to 30 frames are stepped while the rocket keeps its BoxCollider. Velocity is
			// saved before each step, so `before` is the velocity from just before the last step.
			// The change along the rocket's forward must exceed 10.
			for (int i = 0; i < 30 && rocket.GetComponent<BoxCollider>() != null; i++)
			{
				before = body.velocity;
				Engine.Step(Host.FrameTime);
			}
			Assert.True(Vector3.Dot(body.velocity - before, rocket.transform.forward) > 10);

			float[] flown = new float[2];
			// Both passes cover 0.5 seconds: 15 steps of 1/30 s, then 30 steps of 1/60 s. The two
			// distances flown must match to one decimal place.
			for (int rate = 0; rate < 2; rate++)
			{
				rocket = Object.Instantiate(prefab, CarScript.Instance.transform.position + Vector3.up * 50, Quaternion.identity);
				rocket.GetComponent<GearMoveTowardsPlayer>().speed = 1.2f;
				rocket.SetActive(true);
				Vector3 from = rocket.transform.position;
				for (int i = 0; i < 15 * (rate + 1); i++) Engine.Step(0.5f / (15 * (rate + 1)));
				flown[rate] = (rocket.transform.position - from).magnitude;
			}
			Assert.Equal(flown[0], flown[1], 1);
		}

		[Fact]
		public void AParticleDestroyedInThePoolIsDroppedAndThePoolServesAgain()
		{
			Play.Start();
			ParticleManager particles = ParticleManager.Instance;
			// The list is the pool's own storage for DamageEmp, so changes to the pool show
			// through it.
			List<GameObject> pool = particles.particlePoolObj[ParticleManager.Type.DamageEmp];
			particles.NewParticle(ParticleManager.Type.DamageEmp, Vector3.zero);
			Host.Wait(5.5f);
			// Single requires exactly one pooled object after the first particle finishes. That
			// object is destroyed, and the next request must still produce a particle.
			Object.Destroy(pool.Single());
			Host.Wait(0.1f);
			particles.NewParticle(ParticleManager.Type.DamageEmp, Vector3.zero);
			Host.Wait(5.5f);
			// The last pooled object, idle after 5.5 seconds, must be reactivated by the next
			// request.
			GameObject pooled = pool.Last();
			particles.NewParticle(ParticleManager.Type.DamageEmp, Vector3.zero);
			Assert.True(pooled.activeSelf);
		}

		[Fact]
		public void EmpSavesTheCarFromBustedOnceAndNuclearBlastsOnWasted()
		{
			// With gear 14, the first time the busted timer passes its limit the game stays in
			// play and spawns an EMP blast. The second time the run must finish, and bustedTimes
			// becomes 1.
			Play.Start(prefs: WithGear(14));
			Play.Do("tap StartGame", "wait 1");
			CarScript.Instance.bustedTimer = GameParams.timeToBusted + 1;
			Host.Wait(0.1f);
			Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
			Assert.True(Exists("EmpExplosion(Clone)"));
			CarScript.Instance.bustedTimer = GameParams.timeToBusted + 1;
			Host.Wait(0.1f);
			Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);
			Assert.Equal(1, UnlockableManager.Instance.bustedTimes);

			// With gear 21, wasting the car slows time to 0.08, spawns the big explosion and
			// flashes the screen. Time scale must be back at 1 two seconds after the result
			// screen.
			Play.Start(prefs: WithGear(21));
			Play.Do("tap StartGame", "wait 1");
			GameManager.Instance.carDamage = GameManager.Instance.carMaxDamage;
			Assert.Equal(0.08f, Time.timeScale, 3);
			Assert.True(Exists("CarBigExplosion(Clone)"));
			Assert.True(CameraScript.Instance.flashImg.color.a > 0.9f);
			Play.Until(() => Play.Screen == GameScreens.Result, 10, "the result screen");
			Host.Wait(2);
			Assert.Equal(1f, Time.timeScale, 2);
		}
	}
}
