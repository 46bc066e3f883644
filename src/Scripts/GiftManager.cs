/*
 * Keeps a coin balance saved in PlayerPrefs and awards coins by chance, with a timestamp for
 * measuring elapsed time. The setters for coinsQueue, halvePercentualsCounter and
 * interstitialCounter write straight to PlayerPrefs, and Awake reloads all three. AddCoins rolls a
 * die whose size doubles while halvePercentualsCounter is positive, and each playerSessions
 * assignment counts that down by one. Start makes sure a stored UnbiasedTime timestamp exists
 * before GameHasBeenOpened or GetTimeDifference parse it.
 */
using UnityEngine;
using System;

public class GiftManager : Singleton<GiftManager>
{
    /// <summary>
    /// These fields back the properties below, but only coins, the halving counter and the
    /// interstitial counter are saved to PlayerPrefs; _playerSessions starts at zero on every run.
    /// </summary>
    int _coinsQueue;
    int _playerSessions;
    int _halvePercentualsCounter;
    int _interstitialCounter;
    int randomNum;
    int maximumNum;
    DateTime currentDate;
    DateTime oldDate;

    public int coinsQueue
    {
        get
        {
            return _coinsQueue;
        }

        set
        {
            _coinsQueue = value;
            PlayerPrefs.SetInt("CoinsQueue", _coinsQueue);
        }
    }

    public int playerSessions
    {
        get
        {
            return _playerSessions;
        }
        // Every assignment, even of an unchanged value, counts the halving counter down by one.
        // HalvePercentuals sets it to 5, so odds return to normal after five assignments.
        set
        {
            _playerSessions = value;

            // Exact equality means a jump from 2 straight to 4 skips this roll.
            if (_playerSessions == 3)
            {
                AddCoins(50, 20);
                
            }
            if (_playerSessions == 5)
            {
                AddCoins(50, 20);
                
            }

            if (halvePercentualsCounter > 0)
            {
                halvePercentualsCounter--;
            }
           
        }
    }

    public int halvePercentualsCounter
    {
        get
        {
            return _halvePercentualsCounter;
        }

        set
        {
            _halvePercentualsCounter = value;
            PlayerPrefs.SetInt("HalvePercentualCounter", _halvePercentualsCounter);
        }
    }

    public int interstitialCounter
    {
        get
        {
            return _interstitialCounter;
        }
        set
        {
            _interstitialCounter = value;
            PlayerPrefs.SetInt("InterstitialCounter", _interstitialCounter);
        }
    }

    private void Awake()
    {
        coinsQueue = PlayerPrefs.GetInt("CoinsQueue", 0);
        halvePercentualsCounter = PlayerPrefs.GetInt("HalvePercentualCounter", 0);
        interstitialCounter = PlayerPrefs.GetInt("InterstitialCounter", 0);
    }

    void Start()
    {
        if (PlayerPrefs.GetString("sysString", String.Empty) == String.Empty)
        {
            SetDate();
        }
        GameHasBeenOpened();
    }

    /// <summary>
    /// Returns true and adds coinsAmount when the roll is below percentage. Example: with
    /// percentage 50 and no halving, rolls 1 to 49 win, a 49 in 100 chance; with halving active the
    /// die runs 1 to 200, so the chance drops to 49 in 200.
    /// </summary>
    public bool AddCoins(int percentage, int coinsAmount)
    {
        if (halvePercentualsCounter <= 0)
        {
            maximumNum = 101;
        }
        else
        {
            maximumNum = 201;
        }
        Debug.Log("Tiro il dado da " + maximumNum);
        // The int overload of Random.Range excludes its upper bound, so the roll is 1 to 100 or 1
        // to 200.
        randomNum = UnityEngine.Random.Range(1, maximumNum);
        Debug.Log("È uscito: " + randomNum);
        // A percentage of 1 or less never wins, and one above the largest possible roll always
        // wins.
        if (percentage <= randomNum)
        {
            Debug.Log("Ti è andata male");
            Debug.Log("Totale cash: " + coinsQueue);
            return false;
        }
        else
        {
            Debug.Log("Ti è andata bene");
            coinsQueue += coinsAmount;
            Debug.Log("+" + coinsAmount + " Totale cash: " + coinsQueue);
            return true;
        }
    }


    public void ResetUnlockConditions()
    {
        
    }

    /// <summary>
    /// Five later playerSessions assignments are needed to bring the counter back to zero.
    /// </summary>
    public void HalvePercentuals()
    {
        halvePercentualsCounter = 5;
    }

    private void GameHasBeenOpened()
    {
        currentDate = UnbiasedTime.Instance.Now();
        string oldDateString = PlayerPrefs.GetString("sysString");
        long oldDateBinary = Convert.ToInt64(oldDateString);
        DateTime oDate = DateTime.FromBinary(oldDateBinary);

        TimeSpan difference = currentDate.Subtract(oDate);
    }

    /// <summary>
    /// Subtracts the stored time from the current UnbiasedTime. If sysString is missing,
    /// PlayerPrefs returns an empty string and Convert.ToInt64 throws, so SetDate must have run
    /// first.
    /// </summary>
    public TimeSpan GetTimeDifference()
    {
        currentDate = UnbiasedTime.Instance.Now();
        string oldDateString = PlayerPrefs.GetString("sysString");
        long oldDateBinary = Convert.ToInt64(oldDateString);
        DateTime oDate = DateTime.FromBinary(oldDateBinary);

        TimeSpan difference = currentDate.Subtract(oDate);

        return difference;
    }

    /// <summary>
    /// Overwrites any earlier timestamp. DateTime.ToBinary keeps the DateTime kind, and the value
    /// is saved as a decimal string for FromBinary to read back.
    /// </summary>
    public void SetDate()
    {
        PlayerPrefs.SetString("sysString", UnbiasedTime.Instance.Now().ToBinary().ToString());
    }
}
