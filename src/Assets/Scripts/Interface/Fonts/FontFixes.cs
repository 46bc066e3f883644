/*
 * Shifts a UI text vertically by a per-language offset. Awake records the starting anchored
 * position, and Start adds the Russian offset for "ru", the Chinese offset for "zh" or the
 * European offset for any other code, always to that stored base so repeated calls don't pile up.
 */
using UnityEngine;

public class FontFixes : MonoBehaviour
{
	public RectTransform textRect;

	public float europeanFontHeightFix;
	public float russianFontHeightFix;
	public float chineseFontHeightFix;

	private Vector2 originalSize;

	void Awake ()
	{
		originalSize = textRect.anchoredPosition;
	}

	void Start ()
	{
		MoveFonts();
	}

	void MoveFonts()
	{
		switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
		{
		case "ru":
			textRect.anchoredPosition = originalSize + new Vector2(0, russianFontHeightFix);
			break;

		case "zh":
			textRect.anchoredPosition = originalSize + new Vector2(0, chineseFontHeightFix);
			break;

		default:
			textRect.anchoredPosition = originalSize + new Vector2(0, europeanFontHeightFix);
			break;
		}
	}
}
