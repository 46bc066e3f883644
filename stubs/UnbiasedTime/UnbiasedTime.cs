// Replacement for the Unbiased Time plug-in: Now() is the device clock.
using System;

public class UnbiasedTime
{
	static readonly UnbiasedTime instance = new UnbiasedTime();
	public static UnbiasedTime Instance { get { return instance; } }
	/// <summary>
	/// Moving the device clock moves this value, which the plug-in resists.
	/// </summary>
	public DateTime Now() { return DateTime.Now; }
}
