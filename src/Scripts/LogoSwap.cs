/*
 * Sets a logo Image on Awake from the current I2 Localization language code: only exactly "zh"
 * selects chineseLogo, and any other code gets europeanLogo.
 */
using I2.Loc;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

public class LogoSwap : MonoBehaviour
{
    public Image logoToSwap;
    public Sprite europeanLogo;
    public Sprite chineseLogo;

    void Awake()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "zh":
                logoToSwap.sprite = chineseLogo;
                break;
            default:
                logoToSwap.sprite = europeanLogo;
                break;
        }
    }

}
