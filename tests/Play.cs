using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FuryRoads.Example;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FuryRoads.Tests
{
	/// <summary>Starts the game as the example does and plays it with the same commands.</summary>
	static class Play
	{
		static string prefsFile;

		public static void Start(string scene = "GameSceneDralavex", string language = null, Dictionary<string, string> prefs = null)
		{
			Billing.ForgetPurchasesForTest();
			// Cleared so a start without prefs does not reuse an earlier test's file.
			prefsFile = null;
			if (prefs != null)
			{
				prefsFile = Path.GetTempFileName();
				File.WriteAllLines(prefsFile, prefs.Select(kv => kv.Key + "\t" + kv.Value));
			}
			// Forgetting purchases first keeps one test's buys from reaching the next.
			Host.Start(scene, prefsFile, 1, language);
			// Gives the first frames time to run before the test reads any state.
			Host.Wait(0.1f);
		}

		/// <summary>Closes the game and opens it again on the PlayerPrefs it saved.</summary>
		public static void Restart()
		{
			Host.Start("GameSceneDralavex", prefsFile, 1);
			Host.Wait(0.1f);
		}

		public static void Do(params string[] commands)
		{
			foreach (string c in commands) Host.Execute(c);
		}

		/// <summary>Runs frames until the condition holds; fails past the limit.</summary>
		public static void Until(Func<bool> condition, float seconds, string what)
		{
			// The condition is checked before each frame, so no frame runs if it already holds;
			// the final assert checks once more after the last.
			for (float t = 0; t < seconds; t += Host.FrameTime)
			{
				if (condition()) return;
				Engine.Step(Host.FrameTime);
			}
			Assert.True(condition(), "timed out waiting for " + what);
		}

		public static GameScreens Screen { get { return ScreenManager.Instance.currentScreen.screenType; } }

		public static ResultScreen Result { get { return (ResultScreen)ScreenManager.Instance.currentScreen; } }

		public static void RunToResult()
		{
			Do("tap StartGame");
			Until(() => Screen == GameScreens.Result, 180, "the result screen");
		}

		public static string Capture(Action action)
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			// Console.Out is swapped for the whole process, so it is put back even when the action
			// throws.
			try { action(); }
			finally { Console.SetOut(console); }
			return log.ToString();
		}

		/// <summary>A binary date string as the game stores it, some hours ago.</summary>
		public static string HoursAgo(double hours)
		{
			// ToBinary keeps the local DateTimeKind.
			return DateTime.Now.AddHours(-hours).ToBinary().ToString();
		}

		/// <summary>
		/// Gives null when no such component exists.
		/// </summary>
		public static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

		public static IEnumerable<T> All<T>() where T : Component
		{
			// Only components on active objects are returned.
			return Engine.AllObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());
		}
	}
}
