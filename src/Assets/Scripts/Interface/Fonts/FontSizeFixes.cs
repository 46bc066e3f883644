/*
 * Sets a 3D text mesh's character size in Awake from the current language code: the Russian value
 * for "ru", the Chinese value for "zh" and the European value for any other code.
 */
using UnityEngine;

public class FontSizeFixes : MonoBehaviour
{
    public TextMesh textLabel;

    public float europeanFontSizeFix;
    public float russianFontSizeFix;
    public float chineseFontSizeFix;

    void Awake ()
    {
        switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            case "ru":
                textLabel.characterSize = russianFontSizeFix;
                break;

            case "zh":
                textLabel.characterSize = chineseFontSizeFix;
                break;

            default:
                textLabel.characterSize = europeanFontSizeFix;
                break;
        }
    }
}
