/*
 * Drives a shop screen with two vertically scrolling lists, one of cars and one of gears, built
 * from ItemManager data in a configured display order. Panel scroll positions become a 1-based
 * centered cell number (GetPosition) and a clamped 0-based list index (carIndex/gearIndex). Every
 * refresh method uses these to scale, fade, label and color the centered item and its neighbors.
 * Update snaps each list to the nearest cell after release, and the scroll-change handlers refresh
 * only when the centered cell changes. A list's button either selects an owned item, saving it in
 * PlayerPrefs, or starts a store purchase applied later through UnlockItem; once both lists hold a
 * selection and the flash has played, the screen switches to InGame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System;
using UnityEngine.Analytics;

public class ShopScreen : GameScreen
{
    #region VARIABLES
    /// <summary>
    /// Item counts, taken from the ItemManager sprite arrays in Start; they bound every index into
    /// the sprite and transform lists.
    /// </summary>
    private int cars;
    private int gears;
    int cellWidth = 250;
    /// <summary>
    /// Height in pixels of one list cell; GetPosition and MoveToPosition convert between panel y
    /// and cell position with it.
    /// </summary>
    int cellHeight = 150;
    public Color[] carsBgColors;
    public Color[] gearsBgColors;
    public Color lockedColor, unlockedColor;
    public float inactiveSize, activeSize, scaleAnimTime, flashAnimTime;
    public int dragTherehsold;
    /// <summary>
    /// 1-based position of the centered cell as computed by GetPosition; carIndex() and gearIndex()
    /// turn them into clamped list indices.
    /// </summary>
    public int _carIndex, _gearIndex;
    public Text carNameTxt, carRarityTxt, carTaglineTxt, carPriceTxt;
    public Text gearNameTxt, gearRarityTxt, gearTaglineTxt, gearPriceTxt;
    public GameObject item;
    public Transform carContent, gearContent;
    public RectTransform carPanel, gearPanel;
    public ScrollRect carScrollRect, gearScrollRect;
    public Shader availableShader, unAvailableShader, lockedShader, mysteriousShader;
    /// <summary>
    /// isDraggingCar and isDraggingGear work as latches: cleared while the pointer is down and set
    /// once the list has been snapped, so the snap is not restarted every frame.
    /// </summary>
    private bool isDraggingCar, isDraggingGear, isTouching;
    private Tween smoothScrollTween, bgColorTween, _bgColorTween;
    public Image carFlash, gearFlash, carSelected, gearSelected;
	public Image carBG, gearBG;
	public GameObject carButton, gearButton;
	public Image carPlayImg, gearPlayImg;
    public Sprite carButtonSprite, gearButtonSprite, lockButtonSprite;
    /// <summary>
    /// selectedTimer counts seconds since the latest item selection and is shared by both lists.
    /// </summary>
    private float selectedTimer, touchTimer, moveTimer;
    private bool isCarSelected, isGearSelected;
    private Tween carTween, gearTween;
    private List<Image> carSprites = new List<Image>(), gearSprites = new List<Image>();
    private List<Transform> carsTransform = new List<Transform>(), gearsTransform = new List<Transform>();
    /// <summary>
    /// Rarity thresholds in display positions; UpdateBg needs at least three ascending entries,
    /// marking the last common, uncommon and rare positions.
    /// </summary>
    private List<int> carSpaces = new List<int>(), gearSpaces = new List<int>();
    /// <summary>
    /// Centered position seen by the previous OnCarChange/OnGearChange call, used to detect a move
    /// to a new cell.
    /// </summary>
    private int lastCarPos, lastGearPos;
    /// <summary>
    /// Set once the click and refresh have run for the current cell; cleared when the cell changes.
    /// </summary>
    private bool playClickSoundCar = false, playClickSoundGear = false;
    /// <summary>
    /// Stored when a purchase starts so UnlockItem knows which list and which item id to update.
    /// </summary>
    private Category categoryToUnlock;
	private int carToUnlockId;
	private int gearToUnlockId;
	/// <summary>
	/// Display positions of the item ids saved as active, found in Start.
	/// </summary>
	private int activeCarPos, activeGearPos;
	private int isOnBatterySaver;
    #endregion
    public enum Category
    {
        Car,
        Gear
    }
    #region PROPERTIES
    /// <summary>
    /// Set in Awake, so it is available before any Start runs.
    /// </summary>
    public static ShopScreen Instance { get; private set; }
    #endregion


    #region UNITY
    /// <summary>
    /// Builds both lists, positions them on the saved active items and refreshes their display.
    /// </summary>
    public void Start()
	{
		cars = Singleton<ItemManager>.Instance.carSprite.Length;
		gears = Singleton<ItemManager>.Instance.gearSprite.Length;

		 // The top anchor's y is set to the item count, so the panel's anchored extent grows with
		 // the number of items.
		 carPanel.GetComponent<RectTransform>().anchorMax = new Vector2(1, cars);
       gearPanel.GetComponent<RectTransform>().anchorMax = new Vector2(1, gears);
       
        carSpaces = Singleton<ItemManager>.Instance.carSpacesId;
        gearSpaces = Singleton<ItemManager>.Instance.gearSpacesId;
       
        carSelected.enabled = false;
        gearSelected.enabled = false;


        // Cell i shows the item whose id is carIndexOrdered[i], so list positions and item ids
        // differ; the GameObject is named after the position, not the id.
        for (int i = 0; i < cars; i++)
        {
            var _item = Instantiate(item) as GameObject;
            _item.GetComponent<RectTransform>().SetParent(carContent, false);
           _item.name = i.ToString();
           _item.GetComponent<Image>().sprite = Singleton<ItemManager>.Instance.carSprite[CarByOrder(i)];
           // Each cell gets its own material, so later shader and color changes on one cell leave
           // the others unchanged.
           _item.GetComponent<Image>().material = new Material(availableShader);
           carSprites.Add(_item.GetComponent<Image>());
           carsTransform.Add(_item.GetComponent<Transform>());

            switch (Singleton<ItemManager>.Instance.carAvailability[CarByOrder(i)])
            {
                case ItemManager.ItemAvailability.Available:
                    _item.GetComponent<Image>().material.shader = availableShader;
                    break;
                case ItemManager.ItemAvailability.NotAvailable:
                   _item.GetComponent<Image>().material.shader = unAvailableShader;
                    break;
                // Locked items keep the available shader and are only tinted with lockedColor.
                case ItemManager.ItemAvailability.Locked:
                   _item.GetComponent<Image>().material.color = lockedColor;
                    break;
            }
        }

        for (int i = 0; i < gears; i++)
        {
            var _item = Instantiate(item) as GameObject;
            _item.GetComponent<RectTransform>().SetParent(gearContent, false);
           _item.name = i.ToString();
           _item.GetComponent<Image>().sprite = Singleton<ItemManager>.Instance.gearSprite[GearByOrder(i)];
           _item.GetComponent<Image>().material = new Material(availableShader);
           gearSprites.Add(_item.GetComponent<Image>());
           gearsTransform.Add(_item.GetComponent<Transform>());

            switch (Singleton<ItemManager>.Instance.gearAvailability[GearByOrder(i)])
            {
                case ItemManager.ItemAvailability.Available:
                    _item.GetComponent<Image>().material.shader = availableShader;
                    break;
                case ItemManager.ItemAvailability.NotAvailable:
                    _item.GetComponent<Image>().material.shader = unAvailableShader;
                    break;
                case ItemManager.ItemAvailability.Locked:
                    _item.GetComponent<Image>().material.color = lockedColor;
                    break;
            }
        }

		// Maps the saved item ids back to display positions; defaults are id 0 for cars and 5 for
		// gears. If an id is not in the order list IndexOf gives -1, MoveToPosition then sets y =
		// cellHeight * -cars, GetPosition yields 0 and carIndex clamps that to the first cell.
		activeCarPos = Array.IndexOf(Singleton<ItemManager>.Instance.carIndexOrdered.ToArray(), PlayerPrefs.GetInt("ActiveCar", 0));
		activeGearPos = Array.IndexOf(Singleton<ItemManager>.Instance.gearIndexOrdered.ToArray(), PlayerPrefs.GetInt("ActiveGear", 5));

        // MoveToPosition does not update _carIndex or _gearIndex; OnCarChange and OnGearChange
        // below do, through GetPosition, and their first call always refreshes because the click
        // flags start false.
        MoveToPosition(Category.Car, activeCarPos, false);
		MoveToPosition(Category.Gear, activeGearPos, false);
		OnCarChange();
        OnGearChange();

		Singleton<UnlockableManager>.Instance.CheckForDoublesUnlock();

        string eventName;
        Dictionary<string,object> parameterName;
        // Sends one analytics "Tap" event tagged Event=Shop each time Start runs.
        eventName = "Tap";
             parameterName = new Dictionary<string, object>();
             parameterName.Add("Event", "Shop"); 
             Analytics.CustomEvent(eventName, parameterName);
    }

    /// <summary>
    /// On entering the shop the game camera is turned off and the frame-rate target raised to 60.
    /// </summary>
    public override void EnterScreen()
    {
        screenType = GameScreens.Shop;
        Singleton<CameraScript>.Instance._camera.enabled = false;
		Application.targetFrameRate = 60;
		isOnBatterySaver = PlayerPrefs.GetInt("BatterySaver");
    }

    /// <summary>
    /// Reverses EnterScreen: camera back on and frame target 30, with ItemsSetup called before the
    /// transition and exit run.
    /// </summary>
    public override void LeaveScreen(GameScreens newOne)
    {
        Singleton<CameraScript>.Instance._camera.enabled = true;
		Singleton<GameManager>.Instance.ItemsSetup();
		Application.targetFrameRate = 30;
        _Transition();
        _Exit();
    }

    // buttons
    public void CarButton()
    {
        // With the centered car owned, selects it; otherwise starts buying it.
        if (Singleton<ItemManager>.Instance.carAvailability[CarByIndex()] == ItemManager.ItemAvailability.Available)
        {
            // Selecting locks the car list, saves the item id (not the display position) as
            // ActiveCar and restarts the shared timer that CheckIfBothSelected compares with
            // flashAnimTime.
            isCarSelected = true;
            carScrollRect.enabled = false;
            PlayerPrefs.SetInt("ActiveCar", CarByIndex());
            selectedTimer = 0;
            // From() makes the flash fade from full alpha back to its current alpha.
            carFlash.DOFade(1, flashAnimTime).From();
            // The selection highlight takes color 3 when the car is in the rare band
            // (carSpaces[1], carSpaces[2]] and color 2 otherwise; with carSpaces {4, 7, 9},
            // position 8 gets color 3 and position 2 gets color 2.
            if (carIndex() > carSpaces[1] && carIndex() <= carSpaces[2])
            {
                carSelected.color = carsBgColors[3];
            }
            else
            {
                carSelected.color = carsBgColors[2];
            }
            carSelected.enabled = true;
            // With isCarSelected now true, ScaleCar fades the neighbors to 0, leaving only the
            // chosen car visible.
            ReturnToOriginalSize();

            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.ItemSelect, 0.5f, Vector3.zero, true, true);
            carButton.SetActive(false);
        }
        else
        {
            // Category and id are stored before BuyItem so UnlockItem can apply the purchase;
            // HideButtons freezes both lists while it runs.
            categoryToUnlock = Category.Car;
            carToUnlockId = CarByIndex();
			Debug.Log("BUNDLEID: " + Singleton<ItemManager>.Instance.carIosBundleId[CarByIndex()]);
			HideButtons();
			Singleton<NativeOSManager>.Instance.BuyItem(Singleton<ItemManager>.Instance.carIosBundleId[CarByIndex()]);
        }
    }

    public void GearButton()
    {
        // Same flow as CarButton for the gear list, saving the id as ActiveGear.
        if (Singleton<ItemManager>.Instance.gearAvailability[GearByIndex()] == ItemManager.ItemAvailability.Available)
        {
            isGearSelected = true;
            gearScrollRect.enabled = false;
            PlayerPrefs.SetInt("ActiveGear", GearByIndex());
            selectedTimer = 0;
            gearFlash.DOFade(1, flashAnimTime).From();
            if (gearIndex() > gearSpaces[1] && gearIndex() <= gearSpaces[2])
            {
                gearSelected.color = gearsBgColors[3];
            }
            else
            {
                gearSelected.color = gearsBgColors[2];
            }
            gearSelected.enabled = true;
            ReturnToOriginalSize();

            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.ItemSelect, 0.5f, Vector3.zero, true, true);
            gearButton.SetActive(false);
        }
        else
        {
            categoryToUnlock = Category.Gear;
            gearToUnlockId = GearByIndex();
            HideButtons();
			Singleton<NativeOSManager>.Instance.BuyItem(Singleton<ItemManager>.Instance.gearIosBundleId[GearByIndex()]);
        }
    }
    #endregion


    #region METHODS

    /// <summary>
    /// Converts panel y into a 1-based cell number: with cars = 10 and y = -900, _carIndex = 10 +
    /// round(-900 / 150) = 4. Both indices are recomputed on every call.
    /// </summary>
    public void GetPosition()
    {
        _carIndex = cars + Mathf.RoundToInt(carPanel.anchoredPosition.y / cellHeight);
        _gearIndex = gears + Mathf.RoundToInt(gearPanel.anchoredPosition.y / cellHeight);
    }

    /// <summary>
    /// Refreshes both lists: texts and button state first, then the centered item grows to
    /// activeSize at full alpha while up to two neighbors on each side shrink, then the rarity
    /// label and background.
    /// </summary>
    public void ReturnToOriginalSize()
    {
        UpdateItemInfo();

        // DOKill(false) stops the running scale tween without completing it, so the new one starts
        // from the current scale.
        carsTransform[carIndex()].transform.DOKill(false);
        carsTransform[carIndex()].transform.DOScale(new Vector3(activeSize, activeSize, 1), scaleAnimTime);
        carSprites[carIndex()].DOFade(1, scaleAnimTime);

        // The bounds tests keep neighbor indices within 0..cars-1; cells more than two positions
        // away are left as they are.
        if (carIndex() > 1)
        {
            ScaleCar(carIndex() - 2);
        }
        if (carIndex() > 0)
        {
            ScaleCar(carIndex() - 1);
        }
        if (carIndex() < cars - 1)
        {
            ScaleCar(carIndex() + 1);
        }
        if (carIndex() < cars - 2)
        {
            ScaleCar(carIndex() + 2);
        }

        gearsTransform[gearIndex()].transform.DOKill(false);
        gearsTransform[gearIndex()].transform.DOScale(new Vector3(activeSize, activeSize, 1), scaleAnimTime);
        gearSprites[gearIndex()].DOFade(1, scaleAnimTime);
        if (gearIndex() > 1)
        {
            ScaleGear(gearIndex() - 2);
        }
        if (gearIndex() > 0)
        {
            ScaleGear(gearIndex() - 1);
        }
        if (gearIndex() < gears - 1)
        {
            ScaleGear(gearIndex() + 1);
        }
        if (gearIndex() < gears - 2)
        {
            ScaleGear(gearIndex() + 2);
        }

        UpdateBg();
    }

    /// <summary>
    /// Shrinks a car cell by list position; it fades to half alpha while browsing and to invisible
    /// once a car is selected.
    /// </summary>
    public void ScaleCar(int c)
    {
        carsTransform[c].transform.DOKill(false);
        carsTransform[c].transform.DOScale(new Vector3(inactiveSize, inactiveSize, 1), scaleAnimTime);
        if (!isCarSelected)
        {
            carSprites[c].DOFade(0.5f, scaleAnimTime);
        }
        else
        {
            carSprites[c].DOFade(0, scaleAnimTime);
        }
    }

    public void ScaleGear(int g)
    {
        gearsTransform[g].transform.DOKill(false);
        gearsTransform[g].transform.DOScale(new Vector3(inactiveSize, inactiveSize, 1), scaleAnimTime);
        if (!isGearSelected)
        {
            gearSprites[g].DOFade(0.5f, scaleAnimTime);
        }
        else
        {
            gearSprites[g].DOFade(0, scaleAnimTime);
        }
    }

    /// <summary>
    /// Fills name, tagline and price for the centered car and gear, looking items up by id through
    /// CarByIndex/GearByIndex.
    /// </summary>
    void UpdateItemInfo()
    {
        carNameTxt.text = Singleton<ItemManager>.Instance.carName[CarByIndex()].ToUpper();
        // Tagline values are localization keys under the Cars/ prefix; the result is shown in
        // upper case.
        carTaglineTxt.text = ScriptLocalization.Get("Cars/" + Singleton<ItemManager>.Instance.carTagline[CarByIndex()]).ToUpper();
        switch (Singleton<ItemManager>.Instance.carAvailability[CarByIndex()])
        {
            case ItemManager.ItemAvailability.Available:
            {
                    carButton.GetComponent<Button>().interactable = true;
                    carPriceTxt.text = string.Empty;
                    carPlayImg.enabled = true;
                    break;
            }

            default:
            {
                // Unowned items show the store price for their bundle id only when store data has
                // arrived; until then the button is disabled and the price text is not changed.
                if(Singleton<NativeOSManager>.Instance.itemDataAvailable == true)
                {
                    carButton.GetComponent<Button>().interactable = true;
                    var bundleId = Singleton<ItemManager>.Instance.carIosBundleId[CarByIndex()];
                    var price = Singleton<NativeOSManager>.Instance.itemPricesByBundleId[bundleId];
                    carPriceTxt.text = price;
                    carPlayImg.enabled = false;
                    carButton.GetComponent<Image>().sprite = carButtonSprite;
                }
                else
                {
                    carPlayImg.enabled = false;
                    carButton.GetComponent<Button>().interactable = false;
                }
                break;
            }
        }

        gearNameTxt.text = Singleton<ItemManager>.Instance.gearName[GearByIndex()].ToUpper();
        gearTaglineTxt.text = ScriptLocalization.Get("Gears/" + Singleton<ItemManager>.Instance.gearTagline[GearByIndex()]).ToUpper();
        switch (Singleton<ItemManager>.Instance.gearAvailability[GearByIndex()])
        {
            case ItemManager.ItemAvailability.Available:
                {
                    gearButton.GetComponent<Button>().interactable = true;
                    gearPriceTxt.text = string.Empty;
                    gearPlayImg.enabled = true;
                    break;
                }

            default:
                {
                if(Singleton<NativeOSManager>.Instance.itemDataAvailable == true)
                {	
                    gearButton.GetComponent<Button>().interactable = true;
                    var bundleId = Singleton<ItemManager>.Instance.gearIosBundleId[GearByIndex()];
                    var price = Singleton<NativeOSManager>.Instance.itemPricesByBundleId[bundleId];
                    gearPriceTxt.text = price;
                    gearPlayImg.enabled = false;
                    gearButton.GetComponent<Image>().sprite = gearButtonSprite;
                }
                else
                {
                    gearPlayImg.enabled = false;
                    gearButton.GetComponent<Button>().interactable = false;
                }
                    break;
                }
        }
    }

    /// <summary>
    /// Scroll-change handler for the car list: plays the click and refreshes once per centered
    /// cell, however many times it is called while that cell stays centered.
    /// </summary>
    public void OnCarChange()
    {
        GetPosition();
        // Moving to another cell re-arms the click; staying on the same cell leaves the flag set,
        // so later calls do nothing.
        if (lastCarPos != _carIndex)
        {
            playClickSoundCar = false;
        }

        if (!playClickSoundCar)
        {
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Button, 0.5f, Vector3.zero, true, true);
            playClickSoundCar = true;
            ReturnToOriginalSize();
        }

        lastCarPos = _carIndex;
    }

    public void OnGearChange()
    {
        GetPosition();
        if (lastGearPos != _gearIndex)
        {
            playClickSoundGear = false;
        }

        if(!playClickSoundGear)
        {
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Button, 0.5f, Vector3.zero, true, true);
            playClickSoundGear = true;
            ReturnToOriginalSize();
        }

        lastGearPos = _gearIndex;
    }

    /// <summary>
    /// Places a list so cell index is centered, with y = cellHeight * (index + 1 - count), which
    /// GetPosition turns back into index + 1. Without anim the panel jumps and the display
    /// refreshes here; with anim a one-second tween is stored so Update can kill it when the list
    /// is touched.
    /// </summary>
    public void MoveToPosition(Category category, int index, bool anim)
    {
        switch (category)
        {
            case Category.Car:
                // Example: cars = 10 and index 3 give y = 150 * (3 + 1 - 10) = -900.
                Vector2 moveToC = new Vector2(1f, cellHeight * (index + 1 - cars));

                if (!anim)
                {
                    carPanel.anchoredPosition = moveToC;
                    ReturnToOriginalSize();
                }

                else
                    carTween = carPanel.DOAnchorPos(moveToC, 1, false);
                break;

            case Category.Gear:
                Vector2 moveToG = new Vector2(1f, cellHeight * (index + 1 - gears));

                if (!anim)
                {
                    gearPanel.anchoredPosition = moveToG;
                    ReturnToOriginalSize();
                }
                else
                    gearTween = gearPanel.DOAnchorPos(moveToG, 1, false);
                break;
        }
    }

    /// <summary>
    /// Chooses a rarity label and background color from where the centered position falls among the
    /// three thresholds.
    /// </summary>
    public void UpdateBg()
    {
        // Bands: up to carSpaces[0] common, up to carSpaces[1] uncommon, up to carSpaces[2] rare,
        // beyond that mysterious; with {4, 7, 9}, position 5 is uncommon and 10 is mysterious.
        if (carIndex() >= 0 && carIndex() <= carSpaces[0])
        {
            carRarityTxt.text = ScriptLocalization.Get("COMMON");
            ChangeBgColor(Category.Car, 0);
        }
        else if (carIndex() > carSpaces[0] && carIndex() <= carSpaces[1])
        {
            carRarityTxt.text = ScriptLocalization.Get("UNCOMMON");
            ChangeBgColor(Category.Car, 1);
        }

        else if (carIndex() > carSpaces[1] && carIndex() <= carSpaces[2])
        {
            carRarityTxt.text = ScriptLocalization.Get("RARE");
            ChangeBgColor(Category.Car, 2);
        }
        else if(carIndex() >= carSpaces[2])
        {
            // A position equal to carSpaces[2] already matched rare, so only later positions reach
            // this branch.
            carRarityTxt.text = ScriptLocalization.Get("MYSTERIOUS");
            ChangeBgColor(Category.Car, 3);
        }

        if (gearIndex() >= 0 && gearIndex() <= gearSpaces[0])
        {
            gearRarityTxt.text = ScriptLocalization.Get("COMMON");
            ChangeBgColor(Category.Gear, 0);
        }

        else if (gearIndex() > gearSpaces[0] && gearIndex() <= gearSpaces[1])
        {
            gearRarityTxt.text = ScriptLocalization.Get("UNCOMMON");
            ChangeBgColor(Category.Gear, 1);
        }

        else if (gearIndex() > gearSpaces[1] && gearIndex() <= gearSpaces[2])
        {
            gearRarityTxt.text = ScriptLocalization.Get("RARE");
            ChangeBgColor(Category.Gear, 2);
        }
        else if(gearIndex() >= gearSpaces[2])
        {
            gearRarityTxt.text = ScriptLocalization.Get("MYSTERIOUS");
             ChangeBgColor(Category.Gear, 3);
        }
    }
    /// <summary>
    /// Tweens the category's background material color to the band's entry over 0.5 seconds; index
    /// must lie within that color array.
    /// </summary>
    public void ChangeBgColor(Category category, int index)
    {
        switch(category)
        {
            case Category.Car:
            carBG.material.DOColor(carsBgColors[index], 0.5f);
            break;

            case Category.Gear:
            gearBG.material.DOColor(gearsBgColors[index], 0.5f);
            break;
        }
    }
    
	/// <summary>
	/// Maps a price tier to an amount: Free 0, Tier1 0.99 up to Tier4 2.49; any tier not listed
	/// keeps the starting value 1.
	/// </summary>
	private float GetItemPrice(ItemManager.Price price)
	{
		float cost = 1;
		switch (price)
		{
			case ItemManager.Price.Free: 
				cost = 0;
				break;

			case ItemManager.Price.Tier1: 
				cost = 0.99f;
				break;

			case ItemManager.Price.Tier2: 
				cost = 1.49f;
				break;

			case ItemManager.Price.Tier3: 
				cost = 1.99f;
				break;

			case ItemManager.Price.Tier4:
				cost = 2.49f;
				break;
		}
		return cost;
	}
    #endregion

    #region UPDATE

    /// <summary>
    /// Each frame advances the selection timer, checks whether to leave, and snaps the lists after
    /// release.
    /// </summary>
    void Update()
    {
        selectedTimer += Time.deltaTime;

        CheckIfBothSelected();
        
        // While the pointer is held, running snap tweens are killed so they do not fight the drag,
        // and the latches are cleared so a snap can run after release.
        if (Input.GetMouseButton(0))
        {
                carTween.Kill(false);
                gearTween.Kill(false);
                isDraggingCar = false;
                isDraggingGear = false;
        }

        else
        {

            // After release, once a list's scroll speed falls below dragTherehsold, it is snapped
            // a single time to the cell nearest its current position.
            if (Mathf.Abs(carScrollRect.velocity.y) < dragTherehsold && !isDraggingCar)
            {

                if (carIndex() >= 0 && carIndex() < cars)
                {
                    // Zeroing velocity stops ScrollRect inertia from moving the panel under the
                    // tween.
                    carScrollRect.velocity = new Vector2(0, 0);
                    MoveToPosition(Category.Car, carIndex(), true);
                }
                isDraggingCar = true;
            }

            if (Mathf.Abs(gearScrollRect.velocity.y) < dragTherehsold && !isDraggingGear)
            {
                if (gearIndex() >= 0 && gearIndex() < gears)
                {
                    gearScrollRect.velocity = new Vector2(0, 0);
                    MoveToPosition(Category.Gear, gearIndex(), true);
                }

                isDraggingGear = true;
            }
        }

        // Escape leaves the shop for the InGame screen.
        if (Input.GetKeyDown(KeyCode.Escape))
            Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);
    }

    /// <summary>
    /// Leaves for InGame once both lists have a selection and flashAnimTime has passed since the
    /// latest one, so that flash finishes first.
    /// </summary>
    private void CheckIfBothSelected()
    {
        if (isCarSelected && isGearSelected && selectedTimer > flashAnimTime)
        {
            Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);
        }
    }

    /// <summary>
    /// Converts the 1-based _carIndex to a list index clamped to 0..cars-1, so positions past
    /// either end map to the end cells.
    /// </summary>
    private int carIndex()
    {
        return Mathf.Clamp(_carIndex - 1, 0, cars - 1);
    }

    private int gearIndex()
    {
        return Mathf.Clamp(_gearIndex - 1, 0, gears - 1);
    }
	
	/// <summary>
	/// Display position to item id through the ordered index list; CarByIndex applies it to the
	/// centered position.
	/// </summary>
	public int CarByOrder(int index)
	{
		return Singleton<ItemManager>.Instance.carIndexOrdered[index];
	}
	
	public int GearByOrder(int index)
	{
		return Singleton<ItemManager>.Instance.gearIndexOrdered[index];
	}
	
	public int CarByIndex()
	{
		return CarByOrder(carIndex());
	}
	
	public int GearByIndex()
	{
		return GearByOrder(gearIndex());
	}
	
	/// <summary>
	/// Disables both buttons and scroll rects, freezing both lists during a purchase.
	/// </summary>
	public void HideButtons()
	{
		carButton.SetActive(false);
		gearButton.SetActive(false);
		carScrollRect.enabled = false;
		gearScrollRect.enabled = false;
	}

    /// <summary>
    /// Re-enables only the lists that have no selection yet; a list with a selection stays locked.
    /// </summary>
    public void ShowButtons()
    {

        if (isCarSelected)
        {
            carScrollRect.enabled = false;
            carButton.SetActive(false);
        }

        else
        {
            carScrollRect.enabled = true;
            carButton.SetActive(true);
        }

        if (isGearSelected)
        {
            gearScrollRect.enabled = false;
            gearButton.SetActive(false);
        }

        else
        {
            gearScrollRect.enabled = true;
            gearButton.SetActive(true);
        }

        // The doubles-unlock check runs after a 0.1 second delay.
        Utils.CallDelayCoroutine(() => {

        Singleton<UnlockableManager>.Instance.CheckForDoublesUnlock(); 
        }, 0.1f);
    }
	
		
	/// <summary>
	/// Applies a finished purchase: marks the stored id available and adds it to ItemManager, then
	/// recolors the cell at the current centered position rather than one looked up from the stored
	/// id.
	/// </summary>
	public void UnlockItem()
	{
		switch (categoryToUnlock)
		{
			case Category.Car:
            Singleton<ItemManager>.Instance.carAvailability[carToUnlockId] = ItemManager.ItemAvailability.Available;
            Singleton<ItemManager>.Instance.AddCar(carToUnlockId);
            carSprites[carIndex()].material.shader = availableShader;
            carSprites[carIndex()].material.color = unlockedColor;
			UpdateItemInfo();
			break;
			
			case Category.Gear:
            Singleton<ItemManager>.Instance.gearAvailability[gearToUnlockId] = ItemManager.ItemAvailability.Available;
            Singleton<ItemManager>.Instance.AddGear(gearToUnlockId);
            gearSprites[gearIndex()].material.shader = availableShader;
            gearSprites[gearIndex()].material.color = unlockedColor;
            UpdateItemInfo();
			break;
		}
	}
	
	/// <summary>
	/// Marks the cell at display position id as unlocked but not owned: it gets the unavailable
	/// shader tinted with unlockedColor. The logs show the type, the position and the item id at
	/// that position.
	/// </summary>
	public void UnlockItemId(GameParams.ItemType type, int id)
	{
			switch (type)
            {
                case GameParams.ItemType.Cars:
                    carSprites[id].material.shader = unAvailableShader;
                    carSprites[id].material.color = unlockedColor;
					break;
					
                 case GameParams.ItemType.Gears:
                    gearSprites[id].material.shader = unAvailableShader;
                    gearSprites[id].material.color = unlockedColor;
					Debug.Log("Unlocko " + Singleton<ItemManager>.Instance.gearName[GearByOrder(id)]);
                    break;
            }
		
			Debug.Log("TYPE: " + type);
			Debug.Log("ID: " + id);
			Debug.Log("BYORDER: " + (type == GameParams.ItemType.Cars ? CarByOrder(id) : GearByOrder(id)));
	}


    /// <summary>
    /// Registers this component as the static Instance.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }
    #endregion
}
