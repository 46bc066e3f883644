using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace FuryRoads.Example
{
	/// <summary>
	/// Does Unity's part for the game: loads a scene, runs frames of simulated time at 30 a second and passes the
	/// player's touches and keys in, one command a line.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// One frame is a thirtieth of a second. Every step of the host advances exactly this much.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		/// <summary>Between pause and resume the app is in the background and gets no frames.</summary>
		static bool inBackground;

		/// <summary>
		/// Static game state is reset and the seed fixed before the scene loads, so equal arguments
		/// replay equal runs. ForcedLanguage has to be set before LoadScene because Game reads it
		/// while building.
		/// </summary>
		public static void Start(string scene = "Intro", string prefsFile = null, int seed = 1, string language = null)
		{
			Engine.Reset();
			inBackground = false;
			PlayerPrefs.UseFile(prefsFile);
			UnityEngine.Random.InitState(seed);
			I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
			AudioListener.volume = 1f;
			GameManager.gameStatus = GameManager.GameStatus.Start;
			GameManager.runsSinceGameOpened = 0;
			GameManager.isMuted = false;
			Scenes.ForcedLanguage = language;
			Scenes.Register();
			Engine.LoadScene(scene);
		}

		public static void Wait(float seconds)
		{
			// A backgrounded app gets no frames at all, not even the one-frame minimum.
			if (inBackground) return;
			// Rounds to whole frames with at least one, so 0.5 s gives 15 frames and 0 or 0.01 s
			// gives 1.
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
		}

		/// <summary>The screen, modal and panels a press can reach, topmost first.</summary>
		static IEnumerable<MonoBehaviour> Targets()
		{
			// The modal ranks above the screen, which ranks above everything else.
			ScreenManager screens = UnityEngine.Object.FindObjectOfType<ScreenManager>();
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			if (screens != null && screens.currentModal != null) list.Add(screens.currentModal);
			if (screens != null && screens.currentScreen != null) list.Add(screens.currentScreen);
			// Later objects rank first. Only the game's own behaviours count, which leaves out UI
			// components such as Button.
			foreach (GameObject go in Engine.AllObjects.Reverse())
				if (go.activeInHierarchy)
					foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
						if (b.isActiveAndEnabled && !list.Contains(b) && b.GetType().Assembly == typeof(GameManager).Assembly) list.Add(b);
			return list;
		}

		/// <summary>A button press: the button wired to call NAME on an open, visible target, the topmost first.</summary>
		public static bool Tap(string name)
		{
			List<MonoBehaviour> targets = Targets().Where(t => t.isActiveAndEnabled && Visible(t.transform)).ToList();
			// Only persistent onClick calls, the wired ones, are searched. Listeners added at run
			// time are never found.
			var pressable = Engine.AllObjects.Where(o => o.activeInHierarchy && Visible(o.transform)).SelectMany(o => o.GetComponents<Button>())
				.SelectMany(b => b.onClick.persistentCalls.Where(c => c.methodName == name).Select(c => new { button = b, target = c.target as MonoBehaviour }))
				.Where(p => p.target != null && targets.Contains(p.target))
				.OrderBy(p => targets.IndexOf(p.target)).FirstOrDefault();
			if (pressable == null)
			{
				Console.WriteLine("> no button calls " + name);
				return false;
			}
			// The top match is chosen before this check, so a blocked button stops the press
			// instead of falling through to a lower target.
			if (!pressable.button.IsInteractable())
			{
				Console.WriteLine("> " + name + ": the button is not active");
				return false;
			}
			Console.WriteLine("> tap " + pressable.target.GetType().Name + "." + name);
			pressable.button.onClick.Invoke();
			// One frame lets the handlers' effects show.
			Engine.Step(FrameTime);
			return true;
		}

		public static void Key(string code)
		{
			KeyCode key;
			// Case-insensitive, so "escape" works. Enum.TryParse also accepts a number as the
			// key's value.
			if (!Enum.TryParse(code, true, out key))
			{
				Console.WriteLine("> no key " + code);
				return;
			}
			Input.PressKey(key);
			Engine.Step(FrameTime);
		}

		/// <summary>Drags the scroll list held by the current screen's field by dy, as a finger would, and lets go.</summary>
		public static bool Drag(string field, float dy)
		{
			ScreenManager screens = UnityEngine.Object.FindObjectOfType<ScreenManager>();
			GameScreen screen = screens == null ? null : screens.currentScreen;
			// Reflection finds only public instance fields of the current screen.
			FieldInfo f = screen == null ? null : screen.GetType().GetField(field);
			ScrollRect scroll = f == null ? null : f.GetValue(screen) as ScrollRect;
			if (scroll == null || !scroll.enabled)
			{
				Console.WriteLine("> no scroll list " + field + " to drag");
				return false;
			}
			const int steps = 5;
			// Five held frames of dy / 5 each, so a dy of 300 moves 60 a frame.
			for (int i = 0; i < steps; i++)
			{
				Input.HoldMouseButton(0);
				scroll.content.anchoredPosition += new Vector2(0, dy / steps);
				Engine.Step(FrameTime);
			}
			// Zeroing the velocity stops inertia from scrolling on after the release.
			scroll.velocity = Vector2.zero;
			Engine.Step(FrameTime);
			return true;
		}

		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			ScreenManager screens = UnityEngine.Object.FindObjectOfType<ScreenManager>();
			string screen = screens != null && screens.currentScreen != null ? screens.currentScreen.screenType.ToString() : "none";
			string modal = screens != null && screens.currentModal != null ? screens.currentModal.screenType.ToString() : "none";
			sb.AppendLine("screen: " + screen + "  modal: " + modal);
			foreach (GameObject go in Engine.AllObjects)
			{
				foreach (Text t in go.GetComponents<Text>())
					if (t.isActiveAndEnabled && t.text != "" && Visible(t.transform)) sb.AppendLine("  " + go.name + ": " + t.text);
				foreach (Image img in go.GetComponents<Image>())
					if (img.isActiveAndEnabled && img.sprite != null && img.sprite.name != go.name && Visible(img.transform) && !InScrollList(img.transform))
						sb.AppendLine("  " + go.name + ": [" + img.sprite.name + "]");
			}
			if (!string.IsNullOrEmpty(GUI.lastLabel)) sb.AppendLine("  gui: " + GUI.lastLabel);
			return sb.ToString();
		}

		// Hidden behind a faded-out canvas group?
		static bool Visible(Transform t)
		{
			// Only a faded CanvasGroup on the object or an ancestor hides it. Being inactive is
			// checked by the callers.
			for (; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.alpha <= 0f) return false;
			}
			return true;
		}

		// A cell of a scroll list (the shop's items)?
		static bool InScrollList(Transform t)
		{
			// True when t or an ancestor is the content of its parent ScrollRect. t must not be
			// null.
			for (; t.parent != null; t = t.parent)
			{
				ScrollRect list = t.parent.GetComponent<ScrollRect>();
				if (list != null && list.content == t) return true;
			}
			return false;
		}

		public static void Execute(string line)
		{
			// Blank lines and lines starting with # do nothing. A missing argument throws
			// IndexOutOfRangeException and a bad number throws FormatException, and Main reports
			// both as bad commands.
			string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return;
			switch (parts[0])
			{
				// Invariant culture, so numbers are always written like "0.5".
				case "wait": Wait(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
				case "tap": Tap(parts[1]); break;
				case "key": Key(parts[1]); break;
				case "axis": Input.SetAxis(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
				case "drag": Drag(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
				// Pause notifies before setting the flag. Resume clears the flag first, then
				// notifies and runs one frame, so the resumed handlers get a step.
				case "pause": Engine.SendToAll("OnApplicationPause", true); inBackground = true; break;
				case "resume": inBackground = false; Engine.SendToAll("OnApplicationPause", false); Engine.Step(FrameTime); break;
				case "show": Console.Write(Show()); break;
				default: Console.WriteLine("> unknown command: " + parts[0]); break;
			}
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			string prefs = null, scene = "Intro", language = null;
			// Runs differ unless --seed is given.
			int seed = Environment.TickCount;
			for (int i = 0; i < args.Length; i++)
			{
				// Each option takes the next argument as its value. Any other argument is the
				// scene, and the last one wins.
				if (args[i] == "--prefs") prefs = args[++i];
				else if (args[i] == "--seed") seed = int.Parse(args[++i]);
				else if (args[i] == "--lang") language = args[++i];
				else scene = args[i];
			}
			Host.Start(scene, prefs, seed, language);
			// One frame before reading commands lets the scene start up.
			Host.Wait(Host.FrameTime);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// Only argument errors are caught. Any other exception ends the program.
				try { Host.Execute(line); }
				catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { Console.WriteLine("> bad command: " + line.Trim()); }
			}
		}
	}
}
