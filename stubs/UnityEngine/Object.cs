// Plain stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour) with the
// rules the game's scripts rely on: destroyed objects compare equal to null, Awake/OnEnable on activation,
// Instantiate copying serialized fields and remapping references inside the copied hierarchy, and Unity's
// serializer filling serialized lists, arrays, strings and [Serializable] values. It leaves out everything
// the scripts do not call (assets, prefabs as files, editor data). Written from the callers, not Unity's source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type t) { type = t; }
	}

	public class Object
	{
		public virtual string name { get; set; }
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool dontDestroyOnLoad;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy even when the target is a child, unlike Unity, which
			// applies this only to root objects and warns for others.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) return go;
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation, null); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, where assigning or comparing
		/// a tag that is not defined raises an error.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (register) Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		[Obsolete("use SetActive")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (value == activeSelfField) return;
			List<GameObject> before = Engine.ActiveSubtree(this);
			activeSelfField = value;
			Engine.ApplyActivation(this, before);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return BecomeRect(type);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.type) == null) AddComponent(rc.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			Serializer.FillDefaults(c);
			components.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		Transform BecomeRect(Type type)
		{
			Transform old = transform;
			if (type == typeof(Transform) || old is RectTransform) return old;
			RectTransform rt = new RectTransform { gameObject = this };
			rt.localPositionField = old.localPositionField;
			rt.localRotationField = old.localRotationField;
			rt.localScaleField = old.localScaleField;
			rt.children = old.children;
			foreach (Transform c in rt.children) c.parentField = rt;
			Transform p = old.parentField;
			if (p != null) { p.children[p.children.IndexOf(old)] = rt; rt.parentField = p; }
			components[0] = rt;
			return rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.tag == tag).ToArray();
		}
		public static GameObject Find(string name)
		{
			// Matches the whole name only: a path with slashes, which Unity resolves through the
			// hierarchy, finds nothing here.
			return Engine.objects.FirstOrDefault(o => !o.destroyed && o.activeInHierarchy && o.name == name);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectField;
		public GameObject gameObject { get { return gameObjectField; } internal set { gameObjectField = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		[NonSerialized] internal bool awoken, started;
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (value == enabledField) return;
				enabledField = value;
				if (gameObject != null && gameObject.activeInHierarchy && awoken)
				{
					if (value) Engine.Enable(this); else Engine.Disable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return !destroyed && enabledField && gameObject.activeInHierarchy; } }
	}

	public class Coroutine
	{
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal string methodName;
		internal object waitFor;
		internal float waitUntil;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			// A method name that does not exist makes m null, so this throws a
			// NullReferenceException, where Unity logs that the coroutine could not be started.
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// Unity's serializer rules, as far as the scripts depend on them.
	internal static class Serializer
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		// Fields that Unity would serialize: public or [SerializeField], not static, not [NonSerialized];
		// the stand-in's own components keep all their state fields.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
					bool declared = IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					if (declared && IsSerializableType(f.FieldType)) list.Add(f);
				}
			}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		internal static void FillDefaults(object target)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (IsEngineType(f.DeclaringType)) continue;
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null)
				{
					if (t == typeof(string)) f.SetValue(target, "");
					else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
					else if (IsSerializableClass(t)) { object o = Activator.CreateInstance(t, true); FillDefaults(o); f.SetValue(target, o); }
				}
				else if (t.IsArray && IsSerializableClass(t.GetElementType()))
				{
					Array a = (Array)v;
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) { object o = Activator.CreateInstance(t.GetElementType(), true); FillDefaults(o); a.SetValue(o, i); }
				}
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object uo = v as Object;
			if (!ReferenceEquals(uo, null))
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (IsSerializableClass(t))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
