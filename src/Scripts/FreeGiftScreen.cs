/*
 * Shows the coins queued in GiftManager. Collect adds them to the player's cash and to
 * lastCashEarned, empties the queue, calls SetDate, plays the cash sound and switches to the
 * Result screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftScreen : GameScreen
{
	public Text coinsTxt;

	public override void EnterScreen()
	{
		screenType = GameScreens.FreeGift;
		coinsTxt.text = GiftManager.Instance.coinsQueue.ToString();
	}

	public override void LeaveScreen(GameScreens newOne)
	{
		_Transition();
		_Exit();
	}

	public void CollectButton()
	{
		int coins = GiftManager.Instance.coinsQueue;
		GameManager.Instance.playerCash += coins;
		GameManager.Instance.lastCashEarned = coins;
		GiftManager.Instance.coinsQueue = 0;
		GiftManager.Instance.SetDate();

		SfxManager.Instance.PlaySFXAt(SfxManager.Type.Cash, 0.5f, Vector3.zero, true, true);
		ScreenManager.Instance.ChangeScreen(GameScreens.Result);
	}
}
