/*
 * Holds the Inspector-set catalog of player cars, enemy cars and gear as parallel arrays indexed
 * by item number, and tracks whether each car and gear is Locked, NotAvailable or Available. Awake
 * builds a rarity-ordered index list and default availability lists. It then raises entries using
 * comma-separated index strings in PlayerPrefs: unlocked entries become NotAvailable and owned
 * entries Available. AddCar, AddGear, UnlockCar and UnlockGear append an index to those strings
 * and rerun the matching check, and Start reports owned counts through Unity Analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class ItemManager : Singleton<ItemManager>
{
    /// <summary>
    /// The order of these values is the order OrderCarIndex and OrderGearIndex group items in, and
    /// Mysterious items start out Locked.
    /// </summary>
    public enum Rarity
    {
        Common, //0
        Uncommon, //1
        Rare, //2
        Mysterious, //3
    }

    public enum Price
    {
        Free, //0
        Tier1, //1
        Tier2, //2
        Tier3, //3
        Tier4, //4

    }

    /// <summary>
    /// Availability only rises in this class: items start Locked (Mysterious rarity) or
    /// NotAvailable, become NotAvailable once unlocked, and become Available once owned.
    /// </summary>
    public enum ItemAvailability
    {
        Available, //0
        NotAvailable, //1
        Locked, //2
        Mysterious, //3
    }

    public enum GearDamageType
    {
        NA, //0
        Contact, //1
        PerSecond, //2
        Hit, //3
        HitArea, //4
        HitContactArea, //5
        Electrical//6
    }

    public enum GearRate
    {
        NA,//0
        Permanent,//1
        SingleShot, //2
        Continuous, //3
        OneSec,//4
        ThreeSecs,//5
        FiveSecs//6
    }

    public enum GearSocketPos
    {
        NA, //0
        Front, //1
        Center, //2
        Rear, //3
        All //4
    }

    public int carNum, gearNum;

    /// <summary>
    /// Index i in every car array describes the same car. Loops use carMesh, carName or carSprite
    /// length to bound the index, so these arrays need one shared length.
    /// </summary>
    [Header("Car actor asset")]
    public Sprite[] carSprite;
    public GameObject[] carMesh;
    public string[] carName;
    public Rarity[] carRarity;
    public Price[] carPrice;
    public string[] carTagline;
    public bool[] carGift;
    public int[] carPurchaseId;
    public string[] carIosBundleId; //potrebbe servire per le compere
    public int[] carSpeed;
    public int[] carAgility;
    public int[] carSuspensions;
    public int[] carTraction;
    public int[] carAcceleration;
    public int[] carResistance;

    [Header("Enemy Cars asset")]
    public GameObject[] enemyCarMesh;
    public string[] enemyCarName;
    public int[] enemyCarSpeed;
    public int[] enemyCarAgility;
    public int[] enemyCarSuspensions;
    public int[] enemyCarTraction;
    public int[] enemyCarAcceleration;
    public int[] enemyCarResistance;

    /// <summary>
    /// The gear arrays are parallel in the same way and are bounded by gearMesh, gearName or
    /// gearSprite length.
    /// </summary>
    [Header("Parts asset")]
    public Sprite[] gearSprite;
    public GameObject[] gearMesh;
    public string[] gearName;
    public Rarity[] gearRarity;
    public Price[] gearPrice;
    public string[] gearTagline;
    public bool[] gearGift;
    public int[] gearPurchaseId;
    public string[] gearIosBundleId; //potrebbe servire per le compere
    public int[] gearDamage;
    public GearRate[] gearRate;
    public GearDamageType[] gearDamageType;
    public int[] gearActivationDist;
    public int[] gearProtection;
    public int[] gearCooldown;
    public GearSocketPos[] gearSocketPos;

    /// <summary>
    /// One entry per car in original array order. Pass 5 of OrderCarIndex fills it, and the Check
    /// methods index into it, so it must be built first.
    /// </summary>
    [HideInInspector]
    public List<ItemAvailability> carAvailability = new List<ItemAvailability>();

    [HideInInspector]
    public List<ItemAvailability> gearAvailability = new List<ItemAvailability>();

    /// <summary>
    /// Car indices sorted Common, Uncommon, Rare, then Mysterious, keeping array order within each
    /// rarity.
    /// </summary>
    [HideInInspector]
    public List<int> carIndexOrdered; //contains the correct "gameObject Idx" of the asset array

    [HideInInspector]
    public List<int> gearIndexOrdered; //contains the correct "gameObject Idx" of the asset array

    /// <summary>
    /// Positions in carIndexOrdered just before each change of rarity, filled by pass 4 of
    /// OrderCarIndex.
    /// </summary>
    [HideInInspector]
    public List<int> carSpacesId;

    [HideInInspector]
    public List<int> gearSpacesId;

    //itemShop
    public Dictionary<int, int> carPositionById = new Dictionary<int, int>();
    public Dictionary<int, int> gearPositionById = new Dictionary<int, int>();

    #region Awake,Start

    /// <summary>
    /// The order matters: the Order methods create the availability lists, the Lock checks raise
    /// unlocked items to NotAvailable, and the Availability checks then mark owned items Available
    /// last.
    /// </summary>
    void Awake()
    {
        OrderCarIndex();

        OrderGearIndex();

        CheckCarLocks();

        CheckGearLocks();

        CheckCarAvailability();

        CheckGearAvailability();
    }

    void Start()
    {
        // Runs after every Awake, so the counts reflect the final availability.
        CheckOwnedCars();

        CheckOwnedGears();
    }
    #endregion

    #region Availability Control
    public void CheckCarAvailability()
    {
        // When the key is absent, the default "0" means car 0 counts as owned.
        string savedData = PlayerPrefs.GetString("CarsOwned", "0"); //first free car

        // An empty saved string marks nothing as owned; any non-numeric entry makes int.Parse
        // throw.
        if (savedData != string.Empty)
        {
            string[] splitData = savedData.Split(',');
            List<int> carIndexOwned = new List<int>();
            for (int i = 0; i < splitData.Length; i++)
            {
                carIndexOwned.Add(int.Parse(splitData[i]));
            }

            for (int i = 0; i < carName.Length; i++)
            {
                // Duplicate indices are harmless, indices past the last car are ignored, and no
                // entry is ever lowered here.
                if (carIndexOwned.Exists(index => index == i))
                {
                    carAvailability[i] = ItemAvailability.Available;
                }
            }
        }
    }

    public void CheckGearAvailability()
    {
        // When the key is absent, gears 0 and 5 count as owned.
        string savedData = PlayerPrefs.GetString("GearsOwned", "0,5"); //first free gears

        if (savedData != string.Empty)
        {
            string[] splitData = savedData.Split(',');
            List<int> gearIndexOwned = new List<int>();
            for (int i = 0; i < splitData.Length; i++)
            {
                gearIndexOwned.Add(int.Parse(splitData[i]));
            }

            for (int i = 0; i < gearName.Length; i++)
            {
                if (gearIndexOwned.Exists(index => index == i))
                {
                    gearAvailability[i] = ItemAvailability.Available;
                }
            }
        }
    }

    /// <summary>
    /// Turns each unlocked car listed in CarsUnlocked into NotAvailable. Its default "0" lists car
    /// 0.
    /// </summary>
    public void CheckCarLocks()
    {
        string savedData = PlayerPrefs.GetString("CarsUnlocked", "0"); //first free car

        if (savedData != string.Empty)
        {
            string[] splitData = savedData.Split(',');
            List<int> carIndexOwned = new List<int>();
            for (int i = 0; i < splitData.Length; i++)
            {
                carIndexOwned.Add(int.Parse(splitData[i]));
            }

            for (int i = 0; i < carName.Length; i++)
            {
                // The Available check keeps an owned car from being downgraded. Non-Mysterious
                // cars already default to NotAvailable, so the visible effect is on Locked
                // Mysterious cars.
                if (carIndexOwned.Exists(index => index == i) && carAvailability[i] != ItemAvailability.Available)
                {
                    carAvailability[i] = ItemAvailability.NotAvailable;
                }
            }
        }
    }

    /// <summary>
    /// Same as CheckCarLocks for gear, with GearsUnlocked defaulting to "0".
    /// </summary>
    public void CheckGearLocks()
    {
        string savedData = PlayerPrefs.GetString("GearsUnlocked", "0"); //first free gears

        if (savedData != string.Empty)
        {
            string[] splitData = savedData.Split(',');
            List<int> gearIndexOwned = new List<int>();
            for (int i = 0; i < splitData.Length; i++)
            {
                gearIndexOwned.Add(int.Parse(splitData[i]));
            }

            for (int i = 0; i < gearName.Length; i++)
            {
                if (gearIndexOwned.Exists(index => index == i) && gearAvailability[i] != ItemAvailability.Available)
                {
                    gearAvailability[i] = ItemAvailability.NotAvailable;
                }
            }
        }
    }
    #endregion

    #region SetAvailability

    /// <summary>
    /// Appends to the saved list without checking for duplicates. Example: with no key saved,
    /// AddCar(3) reads the default "0" and stores "0,3"; calling it again stores "0,3,3".
    /// </summary>
    public void AddCar(int index)
    {
        string savedData = PlayerPrefs.GetString("CarsOwned", "0"); //first free car

        string cumulativeString;

        // Only an explicitly saved empty string reaches this branch, and it avoids a leading
        // comma.
        if (savedData == string.Empty)
        {
            cumulativeString = savedData + index;
        }
        else
        {
            cumulativeString = savedData + "," + index;
        }

        PlayerPrefs.SetString("CarsOwned", cumulativeString);

        CheckCarAvailability();

    }

    /// <summary>
    /// Example: with no key saved, AddGear(7) stores "0,5,7", so the default free gears become
    /// saved entries.
    /// </summary>
    public void AddGear(int index)
    {
        string savedData = PlayerPrefs.GetString("GearsOwned", "0,5"); //first free

        string cumulativeString;

        if (savedData == string.Empty)
        {
            cumulativeString = savedData + index;
        }
        else
        {
            cumulativeString = savedData + "," + index;
        }

        PlayerPrefs.SetString("GearsOwned", cumulativeString);

        CheckGearAvailability();
    }


    /// <summary>
    /// Works like AddCar but on CarsUnlocked, and reruns CheckCarLocks so the new entry can leave
    /// Locked.
    /// </summary>
    public void UnlockCar(int index)
    {
        string savedData = PlayerPrefs.GetString("CarsUnlocked", "0"); //first free car

        string cumulativeString;

        if (savedData == string.Empty)
        {
            cumulativeString = savedData + index;
        }
        else
        {
            cumulativeString = savedData + "," + index;
        }

        PlayerPrefs.SetString("CarsUnlocked", cumulativeString);

        CheckCarLocks();

    }

    /// <summary>
    /// Works like AddCar but on GearsUnlocked, and reruns CheckGearLocks.
    /// </summary>
    public void UnlockGear(int index)
    {
        string savedData = PlayerPrefs.GetString("GearsUnlocked", "0"); //first free gears

        string cumulativeString;

        if (savedData == string.Empty)
        {
            cumulativeString = savedData + index;
        }
        else
        {
            cumulativeString = savedData + "," + index;
        }

        PlayerPrefs.SetString("GearsUnlocked", cumulativeString);

        CheckGearLocks();
    }
    #endregion

    #region Items Index

    /// <summary>
    /// Makes six passes over the cars. Passes 0 to 3 collect indices of one rarity each, pass 4
    /// records rarity boundaries in the ordered list, and pass 5 creates the default availability
    /// entry for each car.
    /// </summary>
    void OrderCarIndex()
    {
        Rarity previousRarity = Rarity.Common;

        for (int r = 0; r < 6; r++)
        {
            for (int i = 0; i < carMesh.Length; i++)
            {
                switch (r)
                {
                    case 0:
                        if (carRarity[i] == Rarity.Common)
                        {
                            carIndexOrdered.Add(i);
                        }
                        break;
                    case 1:
                        if (carRarity[i] == Rarity.Uncommon)
                        {
                            carIndexOrdered.Add(i);
                        }
                        break;
                    case 2:
                        if (carRarity[i] == Rarity.Rare)
                        {
                            carIndexOrdered.Add(i);
                        }
                        break;
                    case 3:
                        if (carRarity[i] == Rarity.Mysterious)
                        {
                            carIndexOrdered.Add(i);
                        }
                        break;
                    case 4:
                        // Example: rarities [Rare, Common, Uncommon, Common] give carIndexOrdered
                        // [1,3,2,0]. Starting from Common, the change at position 2 adds 1 and the
                        // change at position 3 adds 2. If the first ordered car is not Common, -1
                        // is recorded.
                        if (carRarity[carIndexOrdered[i]] != previousRarity)
                        {
                            carSpacesId.Add(i - 1);
                            previousRarity = carRarity[carIndexOrdered[i]];
                        }
                        break;
                    case 5:
                        // Entries are added in original array order, so carAvailability[i] matches
                        // car i.
                        if (carRarity[i] == Rarity.Common)
                        {
                            carAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (carRarity[i] == Rarity.Uncommon)
                        {
                            carAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (carRarity[i] == Rarity.Rare)
                        {
                            carAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (carRarity[i] == Rarity.Mysterious)
                        {
                            carAvailability.Add(ItemAvailability.Locked);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Same six-pass ordering, boundary and default-availability build as OrderCarIndex, applied to
    /// the gear arrays.
    /// </summary>
    void OrderGearIndex()
    {
        Rarity previousRarity = Rarity.Common;

        for (int r = 0; r < 6; r++)
        {
            for (int i = 0; i < gearMesh.Length; i++)
            {
                switch (r)
                {
                    case 0:
                        if (gearRarity[i] == Rarity.Common)
                        {
                            gearIndexOrdered.Add(i);
                        }
                        break;
                    case 1:
                        if (gearRarity[i] == Rarity.Uncommon)
                        {
                            gearIndexOrdered.Add(i);
                        }
                        break;
                    case 2:
                        if (gearRarity[i] == Rarity.Rare)
                        {
                            gearIndexOrdered.Add(i);
                        }
                        break;
                    case 3:
                        if (gearRarity[i] == Rarity.Mysterious)
                        {
                            gearIndexOrdered.Add(i);
                        }
                        break;
                    case 4:
                        if (gearRarity[gearIndexOrdered[i]] != previousRarity)
                        {
                            gearSpacesId.Add(i - 1);
                            previousRarity = gearRarity[gearIndexOrdered[i]];
                        }
                        break;
                    case 5:
                        if (gearRarity[i] == Rarity.Common)
                        {
                            gearAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (gearRarity[i] == Rarity.Uncommon)
                        {
                            gearAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (gearRarity[i] == Rarity.Rare)
                        {
                            gearAvailability.Add(ItemAvailability.NotAvailable);
                        }
                        else if (gearRarity[i] == Rarity.Mysterious)
                        {
                            gearAvailability.Add(ItemAvailability.Locked);
                        }
                        break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Logs each car, then each gear, numbered from 1 with its current availability.
    /// </summary>
    public void ListEveryItem() //console
    {
        for (int i = 0; i < carMesh.Length; i++)
        {
            Debug.Log((i + 1) + " - " + carName[i] + " - " + carAvailability[i]);
        }

        for (int i = 0; i < gearMesh.Length; i++)
        {
            Debug.Log((i + 1) + " - " + gearName[i] + " - " + gearAvailability[i]);
        }
    }

    /// <summary>
    /// Compares the bundle id with both car and gear ids and calls AddCar or AddGear for every
    /// match, even for items already owned.
    /// </summary>
    public void RestoreItem(string bundleId)
    {
        for (int i = 0; i < carMesh.Length; i++)
        {
            if (bundleId == carIosBundleId[i])
            {
                AddCar(i);
            }
        }

        for (int i = 0; i < gearMesh.Length; i++)
        {
            if (bundleId == gearIosBundleId[i])
            {
                AddGear(i);
            }
        }
    }

    #region Analytics
    private int carCounter;
    private int gearCounter;

    /// <summary>
    /// Counts Available cars up to the length of carSprite and sends the count as OwnedCars in a
    /// "Data" Analytics event.
    /// </summary>
    public void CheckOwnedCars()
    {
        carCounter = 0;

        for (int i = 0; i < carSprite.Length; i++)
        {
            if (carAvailability[i] == ItemAvailability.Available)
            {
                carCounter++;
            }
        }

        Analytics.CustomEvent("Data", new Dictionary<string, object>
        {
            { "OwnedCars", carCounter }
        });

    }

    public void CheckOwnedGears()
    {
        gearCounter = 0;

        for (int i = 0; i < gearSprite.Length; i++)
        {
            if (gearAvailability[i] == ItemAvailability.Available)
            {
                gearCounter++;
            }
        }

        // The value sent is one less than the number of Available gears counted above.
        Analytics.CustomEvent("Data", new Dictionary<string, object>
        {
            { "OwnedGears", gearCounter - 1 }
        });
    }
    #endregion

}
