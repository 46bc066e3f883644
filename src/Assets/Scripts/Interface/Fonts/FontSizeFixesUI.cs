/*
 * Sets a UI Text's integer font size in Awake from the current language code: the Russian value
 * for "ru", the Chinese value for "zh" and the European value otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontSizeFixesUI : MonoBehaviour
{
    public Text textLabel;

    public int europeanFontSizeFix;
    public int russianFontSizeFix;
    public int chineseFontSizeFix;

    void Awake ()
    {
        switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            case "ru":
                textLabel.fontSize = russianFontSizeFix;
                break;

            case "zh":
                textLabel.fontSize = chineseFontSizeFix;
                break;

            default:
                textLabel.fontSize = europeanFontSizeFix;
                break;
        }
    }
}
