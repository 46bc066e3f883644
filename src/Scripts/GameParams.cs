/// <summary>
/// Shared game constants: item kinds, score thresholds per star, damage and coin amounts, and the
/// free-gift and mission refresh times in seconds, 4 and 24 hours.
/// </summary>
public static class GameParams
{
	public enum ItemType
	{
		Cars,
		Gears
	}

	// score to pass for each star, indexed by the player's stars
	public static readonly int[] starGrades = { 20, 50, 90, 140, 200, 270, 350, 440, 540, 650, 770, 900, 1040, 1190, 1350 };

	public const float timeToBusted = 3f;
	public const float impactMultiplier = 1f;

	public const int barrelDamage = 30;
	public const int acidPoolDamage = 10;

	public const int coinsEarnedForBarrel = 10;
	public const int coinsEarnedForVideo = 40;
	public const int coinsForNewItem = 100;

	public const int secondsForFreeGift = 4 * 3600;
	public const int secondsForMissionsRefresh = 24 * 3600;
}
