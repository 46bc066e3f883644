/// <summary>
/// Screen kinds ScreenManager can show; Null means there is no previous screen yet.
/// </summary>
public enum GameScreens
{
	Null,
	InGame,
	Shop,
	Settings,
	Result,
	Reload,
	Gift,
	FreeGift,
	Share
}
