/*
 * Builds scene objects in code: Obj and Root make GameObjects, and each other helper adds one
 * component to an object, sets its fields and returns it. The UI helpers build on each other, as
 * Button makes an Image, Image makes a Rect and Rect makes an Obj, so every UI object gets a
 * RectTransform. Objects made under a parent come out active, while roots stay inactive until the
 * caller activates them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FuryRoads.Example
{
	/// <summary>Small helpers to build scene objects in code, as the scene files would hold them.</summary>
	public static class Build
	{
		public static GameObject Obj(string name, Transform parent, Vector3 localPosition = default(Vector3))
		{
			GameObject go = new GameObject(name);
			// The object stays inactive while it is parented and placed, and is switched on at the
			// end only when it got a parent, so a null parent leaves it inactive like a root.
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			go.SetActive(parent != null);
			return go;
		}

		/// <summary>A root object kept inactive until the scene is complete (Unity wakes a scene once it is loaded).</summary>
		public static GameObject Root(string name, Vector3 position = default(Vector3))
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		public static RectTransform Rect(string name, Transform parent)
		{
			GameObject go = Obj(name, parent);
			// Adding a RectTransform replaces the object's plain Transform, so the cast yields the
			// object's new rect.
			return (RectTransform)go.AddComponent(typeof(RectTransform));
		}

		public static Image Image(string name, Transform parent, string sprite = null)
		{
			RectTransform rt = Rect(name, parent);
			Image img = rt.gameObject.AddComponent<Image>();
			// Each Image gets its own new Sprite, named by the sprite argument or, when that is
			// null, by the object name.
			img.sprite = new Sprite { name = sprite ?? name };
			return img;
		}

		public static Text Text(string name, Transform parent, string text = "")
		{
			Text t = Rect(name, parent).gameObject.AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Button Button(string name, Transform parent, Component target, string method)
		{
			Image img = Image(name, parent);
			Button b = img.gameObject.AddComponent<Button>();
			b.onClick.AddPersistentListener(target, method);
			return b;
		}

		public static CanvasGroup Group(GameObject go) { return go.AddComponent<CanvasGroup>(); }

		public static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

		public static AudioClip[] Clips(string name, int count, float length)
		{
			AudioClip[] clips = new AudioClip[count];
			// Each clip name ends in its index: Clips("hit", 3, 1f) gives hit0, hit1 and hit2,
			// each of length 1.
			for (int i = 0; i < count; i++) clips[i] = Clip(name + i, length);
			return clips;
		}

		public static AudioSource Audio(GameObject go, AudioClip clip, bool loop = false)
		{
			AudioSource a = go.AddComponent<AudioSource>();
			a.clip = clip;
			a.loop = loop;
			return a;
		}

		public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
		{
			BoxCollider c = go.AddComponent<BoxCollider>();
			c.size = size;
			c.center = center;
			c.isTrigger = trigger;
			return c;
		}

		public static MeshRenderer Mesh(GameObject go)
		{
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = new Material(Shader.Find("Standard")) { name = go.name };
			return r;
		}

		public static ParticleSystem Particles(string name, Transform parent)
		{
			return Obj(name, parent).AddComponent<ParticleSystem>();
		}

		public static Sprite Sprite(string name) { return new Sprite { name = name }; }
	}
}
