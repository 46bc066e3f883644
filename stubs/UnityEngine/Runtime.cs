// Plain stand-in for the rest of Unity's runtime the scripts call: rendering, audio and particle components that
// hold state and draw or play nothing, GUI.Label keeping its last text for the host, Input set by the host for
// the coming frame, PlayerPrefs kept in a file whose path the host gives (in memory when none), Debug printing to
// the console, Application/Handheld logging what they would do, and the scene manager running the builder the
// host registered for a scene name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader carrying the requested name, even for a name no shader has;
		/// Unity's Shader.Find returns null when no such shader exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }
	}

	public class Sprite : Object { }
	public class Font : Object { }

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material
		{
			// Gives back the shared material itself, creating a shaderless one when none is set;
			// Unity's material getter instead gives the renderer its own copy, so a change here
			// reaches every holder of the shared material.
			get { if (sharedMaterial == null) sharedMaterial = new Material((Shader)null); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
		public void Play() { playing = true; }
	}

	public class Animator : Behaviour
	{
		public float playbackTime;
	}

	public class Camera : Behaviour { }

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool loop;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;
		[NonSerialized] float offset;

		public float time
		{
			// Playback time follows unscaled real time and ignores pitch, whereas in Unity a pitch
			// other than 1 changes how fast the clip plays.
			get { return isPlaying ? Time.unscaledTime - startedAt + offset : offset; }
			set { offset = value; startedAt = Time.unscaledTime; }
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null || destroyed || !gameObject.activeInHierarchy) return false;
				return loop || Time.unscaledTime - startedAt + offset < clip.length;
			}
		}

		public void Play()
		{
			playing = true;
			startedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
			offset = 0;
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>The text of the last label drawn, for the host to print.</summary>
		public static string lastLabel;
		/// <summary>
		/// Draws nothing and ignores the position and style; only the text is kept, where Unity
		/// draws the label during OnGUI.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable numbers, where Unity's Screen reports the real window size and cannot be
		/// assigned.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool[] mouse = new bool[3];
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> buttons = new HashSet<string>();
		static string[] joysticks = new string[0];
		public static bool touchPressureSupported;

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetButton(string name) { return buttons.Contains(name); }
		/// <summary>
		/// Any axis name the host has not set reads 0 here, where Unity throws for an axis that is
		/// not set up in the input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static string[] GetJoystickNames() { return joysticks; }

		// The host's side: what the device reports for the coming frame.
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void HoldMouseButton(int button) { mouse[button] = true; }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void EndFrame()
		{
			keysDown.Clear();
			mouse = new bool[3];
		}

		internal static void Reset()
		{
			EndFrame();
			axes.Clear();
			buttons.Clear();
			touchPressureSupported = false;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string path;

		/// <summary>The host gives the file that keeps the keys (null: in memory only).</summary>
		public static void UseFile(string file)
		{
			path = file;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}

		static void Set(string key, string value)
		{
			values[key] = value;
			// Each set writes the whole file at once, where Unity keeps changes in memory until
			// Save or quitting.
			Save();
		}

		public static void Save()
		{
			if (path != null) File.WriteAllLines(path, values.Select(kv => kv.Key + "\t" + kv.Value));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			int i;
			return values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public static class Application
	{
		public static bool isShowingSplashScreen { get { return false; } }
		public static int targetFrameRate = -1;
		/// <summary>
		/// Only logs the address; nothing is opened, unlike Unity, which hands it to the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename); }
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }
	}
}

// Namespaces a using names; nothing of them is called.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		/// <summary>
		/// The old name is discarded, where Unity's attribute keeps it in its oldName property.
		/// </summary>
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
