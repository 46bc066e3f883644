// Plain stand-in for Unity's player loop, driven by the host (the example program or a test): messages found
// by name whatever their access (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable,
// OnDestroy, OnApplicationPause, trigger and collision messages), coroutines, delayed destruction, scene loads
// through builders the host registers. Simulated time only: nothing waits on the clock. An exception thrown by a
// message is logged and the frame goes on. No rendering, no editor, no threads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static List<Action> nextFrame = new List<Action>();
		static List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static float fixedAccumulator;

		/// <summary>Every live GameObject, in creation order.</summary>
		public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

		/// <summary>
		/// Unlike Unity's SceneManager.LoadScene, which finishes loading in the following frame,
		/// this destroys the old root objects and runs the registered builder at once, inside the
		/// call. A name with no registered builder throws KeyNotFoundException from the dictionary
		/// rather than logging an error as Unity does.
		/// </summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
			Debug.Log("Loading scene " + name);
			sceneBuilders[name]();
		}

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		/// <summary>Runs an action at the start of the next frame (services answer this way, never inside the call).</summary>
		public static void RunNextFrame(Action action) { nextFrame.Add(action); }

		/// <summary>Destroys every object and forgets all pending work, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); nextFrame.Clear(); pendingLoads.Clear();
			Time.Reset(); Input.Reset(); fixedAccumulator = 0; Physics.Reset();
		}

		/// <summary>One frame of dt seconds of real (unscaled) time.</summary>
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			// deltaTime is dt times timeScale with no upper limit, whereas Unity clamps it to
			// Time.maximumDeltaTime.
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += dt;

			// Each queued async load completes whole at the start of the next Step, with isDone
			// set in that same frame, whereas Unity loads over several frames and reports
			// progress.
			foreach (KeyValuePair<string, AsyncOperation> load in pendingLoads.ToArray())
			{
				pendingLoads.Remove(load);
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
			Action[] actions = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action a in actions) Guard(a);

			RunStarts();

			float frameDelta = Time.deltaTime;
			fixedAccumulator += frameDelta;
			int steps = 0;
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				// Catch-up is bounded by a count of 50 fixed steps per frame, discarding any
				// leftover time, rather than by Unity's maximumDeltaTime.
				if (++steps >= 50) { fixedAccumulator = 0; break; }
			}
			Time.deltaTime = frameDelta;

			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			// OnGUI is called once per frame with no GUI event, whereas Unity calls it once for
			// each GUI event, such as layout and repaint.
			Broadcast("OnGUI");
			RunDestroys();
			Input.EndFrame();
		}

		/// <summary>Sends a message to every active behaviour, as Unity does for OnApplicationPause.</summary>
		public static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, message, args);
		}

		/// <summary>Calls a method by name on a component, as a wired button or a message would.</summary>
		public static bool Call(Component c, string name, params object[] args)
		{
			if (c == null) return false;
			MethodInfo m = Find(c.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return false;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
			methodCache[key] = m;
			return m;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.isActiveAndEnabled && b.awoken) yield return b;
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.started && b.isActiveAndEnabled) Call(b, message);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 5; pass++)
			{
				MonoBehaviour[] pending = LiveBehaviours().Where(b => !b.started).ToArray();
				if (pending.Length == 0) return;
				foreach (MonoBehaviour b in pending)
				{
					if (b.started || !b.isActiveAndEnabled) continue;
					b.started = true;
					Call(b, "Start");
				}
			}
		}

		// ---- activation ----
		internal static List<GameObject> ActiveSubtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			CollectSubtree(root, list, true);
			return list;
		}

		static void CollectSubtree(GameObject go, List<GameObject> list, bool activeOnly)
		{
			if (activeOnly && !go.activeInHierarchy) return;
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) CollectSubtree(child.gameObject, list, activeOnly);
		}

		internal static void ApplyActivation(GameObject root, List<GameObject> before)
		{
			List<GameObject> after = ActiveSubtree(root);
			foreach (GameObject go in before)
			{
				if (after.Contains(go)) continue;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.awoken && b.enabledField && !b.destroyed) Disable(b);
				}
				StopCoroutinesOn(go);
			}
			foreach (GameObject go in after)
			{
				if (before.Contains(go)) continue;
				foreach (Component c in go.components.ToArray())
					if (go.activeInHierarchy && !c.destroyed) Wake(c);
			}
		}

		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabledField && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b) { Call(b, "OnEnable"); }
		internal static void Disable(Behaviour b) { Call(b, "OnDisable"); }

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float at) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, at)); }

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
			{
				if (p.Value > Time.time) continue;
				pendingDestroy.Remove(p);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectSubtree(go, all, false);
				foreach (GameObject o in all)
					foreach (Component c in o.components.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (b != null && b.awoken && b.enabledField && o.activeInHierarchy) Disable(b);
					}
				foreach (GameObject o in all)
					foreach (Component c in o.components.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (b != null && b.awoken) Call(b, "OnDestroy");
					}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (GameObject o in all)
				{
					StopCoroutinesOn(o);
					foreach (Component c in o.components) c.destroyed = true;
					o.destroyed = true;
					objects.Remove(o);
				}
				return;
			}
			Component comp = (Component)obj;
			Behaviour beh = comp as Behaviour;
			if (beh != null && beh.awoken && beh.isActiveAndEnabled) Disable(beh);
			if (beh != null && beh.awoken) Call(beh, "OnDestroy");
			comp.destroyed = true;
			comp.gameObject.components.Remove(comp);
			coroutines.RemoveAll(co => co.owner == comp);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			List<GameObject> created = new List<GameObject>();
			GameObject root = CloneObject(src, map, pairs, created);
			foreach (KeyValuePair<Component, Component> p in pairs) Serializer.CopyFields(p.Key, p.Value, map);
			root.name = src.name + "(Clone)";
			if (parent != null) root.transform.SetParentSilently(parent);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			objects.AddRange(created);
			foreach (GameObject go in created)
				foreach (Component c in go.components.ToArray())
					if (go.activeInHierarchy && !c.destroyed) Wake(c);
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> created)
		{
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfField = src.activeSelfField;
			created.Add(go);
			map[src] = go;
			if (src.transform is RectTransform) go.components[0] = new RectTransform { gameObject = go };
			map[src.transform] = go.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
			foreach (Component c in src.components.Skip(1))
			{
				if (c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				GameObject childCopy = CloneObject(child.gameObject, map, pairs, created);
				childCopy.transform.SetParentSilently(go.transform);
			}
			return go;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, methodName = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (name == null || c.methodName == name)).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void StopCoroutinesOn(GameObject go)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner.gameObject == go || ReferenceEquals(c.owner.gameObject, go)).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Advance(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.waitFor = null;
				co.waitUntil = -Time.frameCount;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				// Only WaitForSeconds, Coroutine and AsyncOperation yields wait here. Any other
				// yield, WaitForFixedUpdate and WaitForEndOfFrame included, resumes after Update
				// in the next frame, as null does, unlike Unity, which resumes after the fixed
				// update or at the end of the current frame.
				if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine || y is AsyncOperation) co.waitFor = y;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				if (co.waitUntil < 0) { if (-co.waitUntil >= Time.frameCount) continue; }
				else if (Time.time < co.waitUntil) continue;
				Coroutine other = co.waitFor as Coroutine;
				if (other != null && !other.done) continue;
				AsyncOperation op = co.waitFor as AsyncOperation;
				if (op != null && !op.isDone) continue;
				Advance(co);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
