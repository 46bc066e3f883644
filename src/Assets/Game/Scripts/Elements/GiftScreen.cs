/*
 * Sells a random car or gear that the player does not own yet, in exchange for cash, with the odds
 * weighted by rarity. EnterScreen sizes the taken flags, resets the slot machine, fills the
 * weighted pot and then shows either the buy button or a message. GetItemFromPot draws one item
 * and removes all its copies from the pot, grants it, charges its cost and saves it as active. It
 * then runs a timed reel and gift animation that ends in EndAnimation, which reveals the item and
 * checks again whether another purchase is possible. Cars and gears share one index space in the
 * pot: cars use 0..carCount-1, and gears are offset by carCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class GiftScreen : GameScreen
{
	public enum ItemType { Car, Gear };
	/// <summary>
	/// Holds one entry per weight unit, so an index appears as many times as its rarity weight.
	/// Example: with carCount 5, gear 2 is stored as 7.
	/// </summary>
	private List<int> itemPot = new List<int>();
	public GameObject buyButtonObj;
	public Button backButton, buyButton;
	public Text cashTxt;
	public Transform slotMachineTransform;
	public Transform raritySlotTransform;
	public Transform categorySlotTransform;
	public Transform mouthTransform;
	public Transform giftTransform;
	public GameObject giftExplosion;
	public GameObject slotMachine;
	public GameObject gift;
	public GameObject mouthFlames;

	public Image wonItemImage;
	public Transform wonItemTransform;
	public Text wonItemNameTxt;
	public Text wonItemDescriptionTxt;
	public Image bgImage;
	public Color defaultBgColor;
	/// <summary>
	/// Chosen when an item is drawn but applied only in EndAnimation, so the background changes at
	/// the moment of the reveal.
	/// </summary>
	private Color newBgColor;

	public AudioSource audioSource;

	public CanvasGroup elementCanvas;

	/// <summary>
	/// The mouth and gift positions below are local to the slot machine, because Reset parents the
	/// gift under it.
	/// </summary>
	private Vector3 mouthClosed = new Vector3(0.036f, 0.195f, 0f);
	private Vector3 mouthOpen = new Vector3(0.036f, 0.135f, 0f);

	private Vector3 giftHiddenUp = new Vector3(0.035f, 0.18f, -0.021f);
	private Vector3 giftHiddenDown = new Vector3(0.035f, 0.081f, -0.021f);
	private Vector3 giftVisible = new Vector3(0.035f, 0.081f, 0.038f);
	/// <summary>
	/// giftOnscreen and giftEndSize only make sense after the gift is reparented to this screen at
	/// 8.4 s in the sequence.
	/// </summary>
	private Vector3 giftOnscreen = new Vector3(0f, 0f, -300f);

	private Vector3 giftStartSize = new Vector3(0.055f, 0.055f, 0.055f);
	private Vector3 giftEndSize = new Vector3(120f, 120f, 120f);

	private Color normalAlphaColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Per-index ownership flags, reallocated on each EnterScreen, so they start all false.
	/// </summary>
	public bool[] carTaken;
	public bool[] gearTaken;

	/// <summary>
	/// Compared against the flag array lengths in CarTake and GearTake to tell when every item of a
	/// kind is taken.
	/// </summary>
	public int _carTaken;//how many cars we have
	public int _gearTaken;//how many gears we have

	private int carCount;
	private int gearCount;

	//Player stats
	private int playerCash;
	private int lastItemWon;
	private ItemType lastItemType;

	private int rand;
	private int _rand;

	public Material europeanFontMaterial;
	public Material russianFontMaterial;
	public Material chineseFontMaterial;

	public Font europeanFont;
	public Font russianFont;

	/// <summary>
	/// Renderers whose shared material SwitchFontMaterial swaps to suit the current language.
	/// </summary>
	public MeshRenderer[] textMeshMaterial;


	public override void EnterScreen()
	{
		screenType = GameScreens.Gift;
		// The arrays and counts must be set before AddItemsToPot, which loops over carCount and
		// gearCount.
		carTaken = new bool[Singleton<ItemManager>.Instance.carMesh.Length];
		gearTaken = new bool[Singleton<ItemManager>.Instance.gearMesh.Length];

		carCount = Singleton<ItemManager>.Instance.carMesh.Length;
		gearCount = Singleton<ItemManager>.Instance.gearMesh.Length;


		Reset ();
		itemPot.Clear ();
		AddItemsToPot ();

		playerCash = Singleton<GameManager>.Instance.playerCash;
		cashTxt.text = playerCash.ToString ();

		// Buying needs both enough cash and at least one unowned item, since GetItemFromPot reads
		// itemPot[0].
		if (Singleton<GameManager>.Instance.playerCash >= GameParams.coinsForNewItem && (itemPot.Count > 0)) {
			buyButtonObj.SetActive (true);
			// Killing the old tweens and restoring full alpha stops repeated entries from stacking
			// pulses; the loop then fades between 1 and 0.1 every 0.5 s.
			DOTween.Kill (buyButtonObj.GetComponent<Image>());
			buyButtonObj.GetComponent<Image> ().color = normalAlphaColor;
			buyButtonObj.GetComponent<Image> ().DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
		} else {
			// With a cost of 500 and 320 cash, this shows "180 CASH TO GO" (localized, upper
			// case); an empty pot shows the coming-soon text instead.
			Singleton<ModalManager>.Instance.ShowMessage(itemPot.Count > 0 ? (GameParams.coinsForNewItem - playerCash) + " " + ScriptLocalization.Get("Cash to go").ToUpper() : ScriptLocalization.Get("More vehicles coming soon!"));
			buyButtonObj.SetActive (false);
		}

		SwitchFontMaterial ();

		// The main camera stays off while this screen is shown; LeaveScreen turns it back on.
		Singleton<CameraScript>.Instance._camera.enabled = false;
	}

	public override void LeaveScreen(GameScreens newOne)
	{
		Singleton<CameraScript>.Instance._camera.enabled = true;
		// _Exit runs here only when the next screen is Result; StartGameWithWonVehicle calls it on
		// its own path.
		_Transition ();
		if (newOne == GameScreens.Result) {
			_Exit ();
		}
	}

	/// <summary>
	/// Returns every animated part to its start state so a new draw can replay the sequence.
	/// </summary>
	void Reset()
	{
		slotMachine.SetActive (true);
		gift.SetActive (true);
		// Reparenting must come before the local position and scale are set, so those values are
		// relative to the machine and not to the screen.
		giftTransform.parent = slotMachineTransform;

		mouthTransform.localPosition = mouthClosed;

		giftTransform.localScale = giftStartSize;
		giftTransform.localPosition = giftHiddenUp;
		mouthFlames.SetActive (false);

		wonItemImage.enabled = false;
		giftExplosion.SetActive (false);
		wonItemNameTxt.enabled = false;
		wonItemDescriptionTxt.enabled = false;

		bgImage.color = defaultBgColor;
	}

	/// <summary>
	/// Runs from the 9.5 s callback of the draw sequence: it hides the machine, shows the explosion
	/// and pops the item in from zero width with an overshoot.
	/// </summary>
	void EndAnimation()
	{
		slotMachine.SetActive (false);
		gift.SetActive (false);
		giftExplosion.SetActive (true);
		wonItemImage.enabled = true;
		wonItemNameTxt.enabled = true;
		wonItemDescriptionTxt.enabled = true;

		wonItemTransform.localScale = new Vector3 (0, 0, 1);
		wonItemTransform.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack);

		// Checked again against the reduced cash and the reduced pot, so the button only comes
		// back if another draw is still possible.
		if (Singleton<GameManager>.Instance.playerCash >= GameParams.coinsForNewItem && (itemPot.Count > 0)) {
			buyButtonObj.SetActive (true);
			DOTween.Kill (buyButtonObj.GetComponent<Image>());
			buyButtonObj.GetComponent<Image> ().color = normalAlphaColor;
			buyButtonObj.GetComponent<Image> ().DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
		} else {
			buyButtonObj.SetActive (false);
		}
		bgImage.color = newBgColor;
		// Undoes the lock that GetItemFromPot sets for the length of the animation.
		backButton.interactable = true;
	}

	public void Update()
	{
		// Escape is ignored while the back button is locked, so the player cannot leave in the
		// middle of the animation.
		if (Input.GetKeyDown(KeyCode.Escape) && backButton.IsInteractable()) {
			ReturnToMenu ();
		}
	}

	/// <summary>
	/// Picks a random untaken car by trying indices until it hits a false flag. When all cars are
	/// taken it hands off to GearTake, and ItemFinished runs only when both kinds are used up.
	/// </summary>
	public void CarTake()
	{
		if (_carTaken < carTaken.Length) { //if we haven't taken all the cars yet
			while (true)
			{
				//randomize a car
				rand = UnityEngine.Random.Range (0, carTaken.Length);
				//if that car is not taken yet
				if (!carTaken [rand]) {
					//add one to the taken count
					_carTaken++;
					Debug.Log("Car: "+rand);
					//make that car taken
					carTaken [rand] = true;
					break;
				} 
			}
		} else if (_gearTaken >= gearTaken.Length) {
			ItemFinished ();
		} else {
			GearTake ();
		}

	}

	public void GearTake()
	{
		if (_gearTaken < gearTaken.Length) { //if we haven't taken all the gears yet
			while (true)
			{
				//randomize a gear
				rand = UnityEngine.Random.Range (0, gearTaken.Length);
				//if that gear is not taken yet
				if (!gearTaken [rand]) {
					//add one to the taken count
					_gearTaken++;
					Debug.Log("Gear: "+rand);
					//make that gear taken
					gearTaken [rand] = true;
					break;
				} 
			}
		} else if (_carTaken >= carTaken.Length) {
			ItemFinished ();
		} else {
			CarTake ();
		}
	}

	public void ItemFinished()
	{
		Debug.Log ("Item finiti");
	}

	/// <summary>
	/// Adds only items whose availability is NotAvailable, with weights 8/4/2/1 for
	/// common/uncommon/rare/mysterious. Example: one common car and one rare gear give 10 entries,
	/// so the car has an 8/10 chance.
	/// </summary>
	public void AddItemsToPot()
	{
		int commonRarity = 8;
		int uncommonRarity = 4;
		int rareRarity = 2;
		int mysteriousRarity = 1;

		for (int i = 0; i < carCount; i++) {
			if (Singleton<ItemManager>.Instance.carAvailability[i] == ItemManager.ItemAvailability.NotAvailable) {
				switch (Singleton<ItemManager>.Instance.carRarity [i]) {
				case ItemManager.Rarity.Common: 
					for (int j = 0; j < commonRarity; j++) {
						itemPot.Add (i);
					}
					break;
				case ItemManager.Rarity.Uncommon: 
					for (int j = 0; j < uncommonRarity; j++) {
						itemPot.Add (i);
					}
					break;
				case ItemManager.Rarity.Rare: 
					for (int j = 0; j < rareRarity; j++) {
						itemPot.Add (i);
					}
					break;
				case ItemManager.Rarity.Mysterious: 
					itemPot.Add (i);
					break;
				}
			}
		}

		for (int i = 0; i < gearCount; i++) {
			if (Singleton<ItemManager>.Instance.gearAvailability[i] == ItemManager.ItemAvailability.NotAvailable) {
				switch (Singleton<ItemManager>.Instance.gearRarity [i]) {
				case ItemManager.Rarity.Common: 
					for (int j = 0; j < commonRarity; j++) {
						// Gear indices are shifted past the cars so that the two ranges never
						// overlap.
						itemPot.Add (i+carCount);
					}
					break;
				case ItemManager.Rarity.Uncommon: 
					for (int j = 0; j < uncommonRarity; j++) {
						itemPot.Add (i+carCount);
					}
					break;
				case ItemManager.Rarity.Rare: 
					for (int j = 0; j < rareRarity; j++) {
						itemPot.Add (i+carCount);
					}
					break;
				case ItemManager.Rarity.Mysterious: 
					itemPot.Add (i+carCount);
					break;
				}
			}
		}
	}

	public void GetItem()
	{
		GetItemFromPot ();
	}

	/// <summary>
	/// Shuffling and taking the first entry picks each item with a chance in proportion to its
	/// weight; all its copies are then removed so it cannot be drawn again on this visit.
	/// </summary>
	public void GetItemFromPot()
	{
		//NO GETTING THE SAME
		Utils.ListShuffle (itemPot);
		int choice = itemPot [0];
		for (int i = 0; i < itemPot.Count; i++) {
			if (itemPot [i] == choice) {
				itemPot.RemoveAt (i);
				// Stepping back keeps the element that RemoveAt shifted into slot i from being
				// skipped.
				i--;
			}
		}

		// Indices below carCount are cars; the rest map to gear choice - carCount.
		if (choice < carCount) {//if it's a car
			Debug.Log(choice + " - " + Singleton<ItemManager>.Instance.carName[choice]);
			lastItemType = ItemType.Car;
			lastItemWon = choice;
			Singleton<ItemManager>.Instance.AddCar (choice);
			carTaken [choice] = true;
			wonItemImage.sprite = Singleton<ItemManager>.Instance.carSprite [choice];
			wonItemNameTxt.text = Singleton<ItemManager>.Instance.carName [choice].ToUpper();
			wonItemDescriptionTxt.text = ScriptLocalization.Get("Cars/" + Singleton<ItemManager>.Instance.carTagline [choice]).ToUpper();

			//ROTATIONS ANIMATE 
			categorySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));

			// Each rarity picks a background color (index 0..3) and a rarity reel face at 270°,
			// 90°, 0° or 180°, in the same order for cars and gears.
			switch (Singleton<ItemManager>.Instance.carRarity [choice]) {
			case ItemManager.Rarity.Common: 
				newBgColor = Singleton<GameManager>.Instance.carsBgColors [0];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (270, 0, 0));
				break;
			case ItemManager.Rarity.Uncommon: 
				newBgColor = Singleton<GameManager>.Instance.carsBgColors [1];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (90, 0, 0));
				break;
			case ItemManager.Rarity.Rare: 
				newBgColor = Singleton<GameManager>.Instance.carsBgColors [2];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
				break;
			case ItemManager.Rarity.Mysterious: 
				newBgColor = Singleton<GameManager>.Instance.carsBgColors [3];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (180, 0, 0));
				break;
			}
		} else {//if it's a gear
			lastItemType = ItemType.Gear;
			lastItemWon = choice;
			Singleton<ItemManager>.Instance.AddGear (choice - carCount);
			gearTaken [choice - carCount] = true;
			wonItemImage.sprite = Singleton<ItemManager>.Instance.gearSprite [choice - carCount];
			wonItemNameTxt.text = Singleton<ItemManager>.Instance.gearName [choice - carCount].ToUpper();		
			wonItemDescriptionTxt.text = ScriptLocalization.Get("Gears/" + Singleton<ItemManager>.Instance.gearTagline [choice - carCount]).ToUpper();

			//ROTATIONS ANIMATE
			categorySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (90, 0, 0));

			switch (Singleton<ItemManager>.Instance.gearRarity [choice - carCount]) {
			case ItemManager.Rarity.Common: 
				newBgColor = Singleton<GameManager>.Instance.gearsBgColors [0];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (270, 0, 0));
				break;
			case ItemManager.Rarity.Uncommon: 
				newBgColor = Singleton<GameManager>.Instance.gearsBgColors [1];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (90, 0, 0));
				break;
			case ItemManager.Rarity.Rare: 
				newBgColor = Singleton<GameManager>.Instance.gearsBgColors [2];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
				break;
			case ItemManager.Rarity.Mysterious: 
				newBgColor = Singleton<GameManager>.Instance.gearsBgColors[3];
				raritySlotTransform.transform.localRotation = Quaternion.Euler (new Vector3 (180, 0, 0));
				break;
			}
		}
		// Clears the previous reveal before the new animation starts; the buy and back controls
		// stay disabled until EndAnimation.
		Reset ();
		buyButtonObj.SetActive (false);
		backButton.interactable = false;
		// No cash check here: it relies on the buy button being shown only when the cash covers
		// the cost.
		Singleton<GameManager>.Instance.playerCash -= GameParams.coinsForNewItem;
		cashTxt.text = Singleton<GameManager>.Instance.playerCash.ToString ();
		SetupNewItem ();
		// Stops any reel tweens that are still running so they do not fight the new sequence.
		raritySlotTransform.DOKill ();
		categorySlotTransform.DOKill ();
		audioSource.volume = 0.25f;
		audioSource.Play ();
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotStart, 0.5f, Vector3.zero, true);

		Sequence sq = DOTween.Sequence ();
		// With From(), each reel starts 5000° away and spins back to the angle set above, landing
		// on the right face. The category reel stops at 5 s and the rarity reel at 6.5 s, matching
		// the stop sounds below.
		sq.Insert(0, raritySlotTransform.DOLocalRotate (Vector3.right * 5000f, 6.5f, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).From());
		sq.Insert (0, categorySlotTransform.DOLocalRotate (Vector3.right * 5000f, 5f, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).From());

		sq.InsertCallback (5f, () => {
			audioSource.Stop ();
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotReelStop, 0.5f, Vector3.zero, true);
		}); 
		sq.InsertCallback (6.5f, () => {
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotReelStop, 0.5f, Vector3.zero, true);
		});
		// At 6.5 s the mouth opens and the gift drops; at 7.5 s it slides forward.
		sq.Insert(6.5f, mouthTransform.DOLocalMove (mouthOpen, 1f).SetEase(Ease.OutBounce));
		sq.Insert(6.5f, giftTransform.DOLocalMove (giftHiddenDown, 1f).SetEase (Ease.OutQuad));
		sq.Insert(7.5f,  giftTransform.DOLocalMove (giftVisible, 0.5f).SetEase(Ease.OutQuad));

		sq.InsertCallback (6.5f, () => {
			//sound of skull flaming
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotSkullFlame, 0.5f, Vector3.zero, true);
			mouthFlames.SetActive(true);
		});
		sq.InsertCallback (8.4f, () => {
			// Reparenting just before 8.5 s makes the zoom move and scale apply in screen space
			// instead of inside the machine.
			giftTransform.parent = this.transform;
		});
		sq.Insert(8.5f, giftTransform.DOLocalMove (giftOnscreen, 0.5f).SetEase(Ease.OutCirc));
		sq.Insert(8.5f, giftTransform.DOScale (giftEndSize, 0.5f).SetEase(Ease.OutCirc));

		sq.InsertCallback (8.5f, () => {
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotPresentZoomIn, 0.5f, Vector3.zero, true);
		});
		// The final beat, where the explosion sound plays and the reveal happens.
		sq.InsertCallback (9.5f, () => {
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotPresentExplosion, 0.5f, Vector3.zero, true, false);
			EndAnimation ();
		});
	}

	public void ReturnToMenu()
	{
		// Going to Result makes LeaveScreen call _Exit.
		Singleton<ScreenManager>.Instance.ChangeScreen (GameScreens.Result);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true);
	}

	/// <summary>
	/// Goes to Reload and calls _Exit after one second, because LeaveScreen calls _Exit only for
	/// Result.
	/// </summary>
	public void StartGameWithWonVehicle()
	{
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Reload);
		Utils.CallDelayCoroutine (() => {
			_Exit ();
		}, 1f);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.ItemSelect, 0.5f, Vector3.zero, true);
	}

	/// <summary>
	/// Saves the won item as active; a gear is stored by its own index, so with carCount 5 a choice
	/// of 7 saves ActiveGear 2.
	/// </summary>
	private void SetupNewItem()
	{
		switch (lastItemType) {
		case ItemType.Car: 
			PlayerPrefs.SetInt ("ActiveCar", lastItemWon);
			break;
		case ItemType.Gear: 
			PlayerPrefs.SetInt ("ActiveGear", lastItemWon - carCount);
			break;
		}
	}

	/// <summary>
	/// "zh" and "ru" get their own materials, and any other language code gets the European one.
	/// </summary>
	public void SwitchFontMaterial()
	{
		switch (LocalizationManager.CurrentLanguageCode) {
		case "zh":
			for (int i = 0; i < textMeshMaterial.Length; i++) {
				textMeshMaterial [i].sharedMaterial = chineseFontMaterial;
			}
			break;
		case "ru":
			for (int i = 0; i < textMeshMaterial.Length; i++) {
				textMeshMaterial [i].sharedMaterial = russianFontMaterial;
			}
			break;
		default:
			for (int i = 0; i < textMeshMaterial.Length; i++) {
				textMeshMaterial [i].sharedMaterial = europeanFontMaterial;
			}
			break;
		}
	}
}
