/*
 * Offers and grants bundles of cars and gears from ItemManager. Every runsBetweenOffers runs it
 * opens the bundle modal for the first bundle that is not fully Available. Buying grants the
 * missing items and closes that modal, and restoring grants each bundle with a matching id.
 */
using UnityEngine;

public class BundleManager : Singleton<BundleManager>
{
	[System.Serializable]
	public class Bundle
	{
		public string name;
		public string bundleId;
		public int[] cars;
		public int[] gears;
	}

	public Bundle[] bundle;

	// the offer opens once every this many runs
	public int runsBetweenOffers = 3;

	public void CheckForBundleOpening()
	{
		// With a value of 3, offers come at runs 0, 3, 6 and so on; a value of 0 throws
		// DivideByZeroException.
		if (GameManager.runsSinceGameOpened % runsBetweenOffers != 0)
		{
			return;
		}

		for (int i = 0; i < bundle.Length; i++)
		{
			if (!IsOwned(i))
			{
				ScreenManager.Instance.OpenModal(ModalScreen.ModalScreens.ModalBundle, i);
				return;
			}
		}
	}

	bool IsOwned(int index)
	{
		foreach (int car in bundle[index].cars)
		{
			// A bundle counts as owned only if each of its cars and gears is Available, so an
			// empty bundle is owned and never offered.
			if (ItemManager.Instance.carAvailability[car] != ItemManager.ItemAvailability.Available) return false;
		}
		foreach (int gear in bundle[index].gears)
		{
			if (ItemManager.Instance.gearAvailability[gear] != ItemManager.ItemAvailability.Available) return false;
		}
		return true;
	}

	void GrantBundle(int index)
	{
		foreach (int car in bundle[index].cars)
		{
			if (ItemManager.Instance.carAvailability[car] != ItemManager.ItemAvailability.Available) ItemManager.Instance.AddCar(car);
		}
		foreach (int gear in bundle[index].gears)
		{
			if (ItemManager.Instance.gearAvailability[gear] != ItemManager.ItemAvailability.Available) ItemManager.Instance.AddGear(gear);
		}
	}

	public void BuyBundle(int index)
	{
		GrantBundle(index);
		// Only the bundle modal is closed; any other open modal stays.
		if (ScreenManager.Instance.currentModal != null && ScreenManager.Instance.currentModal.screenType == ModalScreen.ModalScreens.ModalBundle)
		{
			ScreenManager.Instance.DismissModal(true);
		}
	}

	public void RestoreBundles(string bundleId)
	{
		for (int i = 0; i < bundle.Length; i++)
		{
			if (bundle[i].bundleId == bundleId)
			{
				GrantBundle(i);
			}
		}
	}
}
