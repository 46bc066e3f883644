/*
 * Unlocks locked cars and gears once a play counter reaches its goal. Seven counters are ints
 * saved in PlayerPrefs under their own names. EnemiesDestroyedInRun is the number of distinct
 * enemy ids noted this run, cleared by ResetDestructedEnemies. CheckForDoublesUnlock goes through
 * the list, unlocks through ItemManager and tells the shop when it is the screen on show.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockableManager : Singleton<UnlockableManager>
{
	public enum Counter
	{
		NitroSelection,
		SmokeSelection,
		WastedTimes,
		BustedTimes,
		SniperDestroy,
		FlametHit,
		OilCollected,
		EnemiesDestroyedInRun
	}

	// A locked item and the play counter that unlocks it
	[System.Serializable]
	public class Unlockable
	{
		public GameParams.ItemType type;
		public int itemId;
		public Counter counter;
		public int goal;
	}

	public List<Unlockable> unlockables = new List<Unlockable>();

	// enemy kinds destroyed in the current run
	private List<int> destructedEnemies = new List<int>();

	/// <summary>
	/// PlayerPrefs.GetInt gives 0 for a key never set, so each counter starts at 0; every read and
	/// write goes straight to PlayerPrefs.
	/// </summary>
	public int nitroSelection { get { return PlayerPrefs.GetInt("NitroSelection"); } set { PlayerPrefs.SetInt("NitroSelection", value); } }
	public int smokeSelection { get { return PlayerPrefs.GetInt("SmokeSelection"); } set { PlayerPrefs.SetInt("SmokeSelection", value); } }
	public int wastedTimes { get { return PlayerPrefs.GetInt("WastedTimes"); } set { PlayerPrefs.SetInt("WastedTimes", value); } }
	public int bustedTimes { get { return PlayerPrefs.GetInt("BustedTimes"); } set { PlayerPrefs.SetInt("BustedTimes", value); } }
	public int sniperDestroy { get { return PlayerPrefs.GetInt("SniperDestroy"); } set { PlayerPrefs.SetInt("SniperDestroy", value); } }
	public int flametHit { get { return PlayerPrefs.GetInt("FlametHit"); } set { PlayerPrefs.SetInt("FlametHit", value); } }
	public int oilCollected { get { return PlayerPrefs.GetInt("OilCollected"); } set { PlayerPrefs.SetInt("OilCollected", value); } }

	public void EnemyDestructionTrigger(int carId)
	{
		// A repeated id is ignored, so destroying the same enemy kind twice counts once.
		if (!destructedEnemies.Contains(carId))
		{
			destructedEnemies.Add(carId);
		}
	}

	public void ResetDestructedEnemies()
	{
		destructedEnemies.Clear();
	}

	int GetCounter(Counter counter)
	{
		switch (counter)
		{
		case Counter.NitroSelection:
			return nitroSelection;
		case Counter.SmokeSelection:
			return smokeSelection;
		case Counter.WastedTimes:
			return wastedTimes;
		case Counter.BustedTimes:
			return bustedTimes;
		case Counter.SniperDestroy:
			return sniperDestroy;
		case Counter.FlametHit:
			return flametHit;
		case Counter.OilCollected:
			return oilCollected;
		default:
			// The default case covers EnemiesDestroyedInRun.
			return destructedEnemies.Count;
		}
	}

	// Unlock every locked item whose condition is met
	public void CheckForDoublesUnlock()
	{
		for (int i = 0; i < unlockables.Count; i++)
		{
			Unlockable u = unlockables[i];
			// A goal of 0 or less always passes this check.
			if (GetCounter(u.counter) < u.goal)
			{
				continue;
			}

			List<ItemManager.ItemAvailability> availability = u.type == GameParams.ItemType.Cars ? ItemManager.Instance.carAvailability : ItemManager.Instance.gearAvailability;
			// Only Locked items are unlocked, so a met goal unlocks its item once and leaves items
			// already Available alone.
			if (availability[u.itemId] != ItemManager.ItemAvailability.Locked)
			{
				continue;
			}

			List<int> order;
			if (u.type == GameParams.ItemType.Cars)
			{
				ItemManager.Instance.UnlockCar(u.itemId);
				order = ItemManager.Instance.carIndexOrdered;
			}
			else
			{
				ItemManager.Instance.UnlockGear(u.itemId);
				order = ItemManager.Instance.gearIndexOrdered;
			}
			Debug.Log("Unlocked " + u.type + " " + u.itemId);

			if (ShopScreen.Instance && ScreenManager.Instance.currentScreen == ShopScreen.Instance)
			{
				// The shop gets the item's place in the ordered list, not its id: with order [4,
				// 1, 7], item 7 is at place 2.
				ShopScreen.Instance.UnlockItemId(u.type, order.IndexOf(u.itemId));
			}
		}
	}
}
