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
		static Dictionary<string, string> WithGear(int gear)
		{
			return new Dictionary<string, string> { { "GearsOwned", "0,5," + gear }, { "ActiveGear", gear.ToString() } };
		}

		static bool Exists(string name) { return Engine.AllObjects.Any(o => o.name == name && o.activeInHierarchy); }

		[Fact]
		public void AcidPoolDamagesTheCarEachSecondAndTheWormHuntsAStarredPlayerInTheCity()
		{
			Play.Start();
			Play.Do("tap StartGame", "wait 0.5");
			Worm worm = Play.Find<Worm>();
			Assert.False(worm.TrailClip.isPlaying);
			GameManager.Instance.playerScore = 30;
			GameManager.Instance.playerScore = 60;
			GameManager.Instance.playerScore = 100;
			Assert.Equal(3, GameManager.Instance.playerStars);
			Play.Until(() => worm.TrailClip.isPlaying && !worm.Rigidbody.isKinematic, 2, "the worm to follow");

			int damage = GameManager.Instance.carDamage;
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
			car.position = new Vector3(bomb.transform.position.x, 0, bomb.transform.position.z) - car.forward * 8;
			Play.Until(() => !bomb, 1, "the car to drive into the bomb");
			Assert.True(GameManager.Instance.carDamage >= damage + 30);
			EnemyCar man = Play.All<EnemyCar>().Single(e => e.GetComponent<Man>() != null);
			int score = GameManager.Instance.playerScore;
			man.carDamage += 1000;
			Assert.False(man.GetComponent<Man>().Graphics.activeSelf);
			Assert.True(man.GetComponent<Man>().Death.isPlaying);
			Assert.True(GameManager.Instance.playerScore >= score + 5);
			Play.Until(() => Play.All<EnemyGearScript>().Any(g => g.particle.activeSelf), 30, "an enemy weapon to fire");
		}

		[Fact]
		public void PlayerGearDropsFiresAndBoostsWithNitro()
		{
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
			Play.Until(() => CarScript.Instance.carController.m_Topspeed > top * 1.5f, 8, "the nitro");
		}

		[Fact]
		public void EmpSavesTheCarFromBustedOnceAndNuclearBlastsOnWasted()
		{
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
