/*
 * Shows one full screen and one tracked modal under canvas, made from the prefab fields.
 * ChangeScreen leaves the current screen, notes its type in previousScreen, then reuses a live
 * screen of the wanted type or instantiates one. A new screen stays in liveScreens until its
 * OnClose fires. Modals are made fresh on each open and destroyed on dismiss.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : Singleton<ScreenManager>
{
	public Transform canvas;

	[Header("Screens")]
	public GameScreen inGameScreen;
	public GameScreen shopScreen;
	public GameScreen settingsScreen;
	public GameScreen resultScreen;
	public GameScreen reloadScreen;
	public GameScreen giftScreen;
	public GameScreen freeGiftScreen;
	public GameScreen shareScreen;

	[Header("Modals")]
	public ModalScreen modalPause;
	public ModalScreen modalShare;
	public ModalScreen modalBundle;

	[HideInInspector]
	public GameScreen currentScreen;
	[HideInInspector]
	public ModalScreen currentModal;
	[HideInInspector]
	public GameScreens previousScreen = GameScreens.Null;

	// screens that are still alive (a screen may keep itself when left)
	private List<GameScreen> liveScreens = new List<GameScreen>();

	void Start()
	{
		ChangeScreen(GameScreens.InGame);
	}

	public void ChangeScreen(GameScreens next)
	{
		if (currentScreen != null)
		{
			currentScreen.LeaveScreen(next);
			previousScreen = currentScreen.screenType;
		}

		// The current screen is never reused, so changing to the type already shown makes a new
		// instance of it.
		GameScreen screen = liveScreens.Find(s => s != null && s != currentScreen && s.screenType == next);
		if (screen == null)
		{
			screen = Instantiate(GetScreenPrefab(next)) as GameScreen;
			screen.transform.SetParent(canvas, false);
			liveScreens.Add(screen);
			// Removing the screen on close keeps a closed screen from being found and reused.
			screen.OnClose += () => liveScreens.Remove(screen);
		}

		// currentScreen is set before EnterScreen, so the entering screen is already current.
		currentScreen = screen;
		screen.EnterScreen();
	}

	public void OpenModal(ModalScreen.ModalScreens type, object data)
	{
		ModalScreen modal = Instantiate(GetModalPrefab(type)) as ModalScreen;
		modal.transform.SetParent(canvas, false);
		currentModal = modal;
		modal.EnterScreen();
		// Data is passed after EnterScreen, so EnterScreen runs without it.
		modal.SetObjectData(data);
		modal.BringToTop();
	}

	public void DismissModal(bool animate)
	{
		if (currentModal == null)
		{
			return;
		}
		ModalScreen modal = currentModal;
		modal.LeaveScreen();
		if (modal.OnModalDisminss != null)
		{
			modal.OnModalDisminss();
		}
		Destroy(modal.gameObject);
		currentModal = null;
	}

	GameScreen GetScreenPrefab(GameScreens type)
	{
		switch (type)
		{
		case GameScreens.InGame:
			return inGameScreen;
		case GameScreens.Shop:
			return shopScreen;
		case GameScreens.Settings:
			return settingsScreen;
		case GameScreens.Result:
			return resultScreen;
		case GameScreens.Reload:
			return reloadScreen;
		case GameScreens.Gift:
			return giftScreen;
		case GameScreens.FreeGift:
			return freeGiftScreen;
		case GameScreens.Share:
			return shareScreen;
		}
		return null;
	}

	ModalScreen GetModalPrefab(ModalScreen.ModalScreens type)
	{
		switch (type)
		{
		case ModalScreen.ModalScreens.ModalPause:
			return modalPause;
		case ModalScreen.ModalScreens.ModalShare:
			return modalShare;
		case ModalScreen.ModalScreens.ModalBundle:
			return modalBundle;
		}
		return null;
	}
}
