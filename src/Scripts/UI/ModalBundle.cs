/*
 * Modal that shows the price of one bundle. SetObjectData takes the bundle index, and SetupModal
 * looks up that bundle's id in BundleManager and its price text in NativeOSManager, enabling the
 * buy button only when item data is available. BuyBundle passes the same id to NativeOSManager,
 * and Awake exposes the instance through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalBundle : ModalScreen
{
  public static ModalBundle Instance { get; private set; }

  [HideInInspector]
  public int bundleIndex;
  public Text bundlePriceTxt;
  public Button bundleBuyBtn;
  public Button backBtn;

  public override void EnterScreen()
  {
    screenType = ModalScreens.ModalBundle;
  }

  public override void LeaveScreen()
  {
  }

  public override void SetObjectData(object data)
  {
    // data must be a boxed int, since any other type throws on unboxing.
    bundleIndex = (int)data;
    SetupModal();
  }
  #region Message

  protected virtual void SetupModal(bool setupIsOKCancelButtons = true)
  {
    if (NativeOSManager.Instance.itemDataAvailable)
    {
      bundleBuyBtn.interactable = true;
      var id = BundleManager.Instance.bundle[bundleIndex].bundleId;
      Debug.Log("BUNDLE BUNDLE: " + id);
      var p = NativeOSManager.Instance.itemPricesByBundleId[id];
      bundlePriceTxt.text = p;
    }

    else
    {
      bundlePriceTxt.text = string.Empty;
      bundleBuyBtn.interactable = false;
    }
  }
  public void BuyBundle()
  {
    NativeOSManager.Instance.BuyItem(BundleManager.Instance.bundle[bundleIndex].bundleId);
  }

 

  public void DismissButton()
  {
    ScreenManager.Instance.DismissModal(true);

  }

  #endregion
  void Awake()
  {
    Instance = this;
  }

}
