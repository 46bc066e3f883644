// Working replacement for DOTween (DG.Tweening), written from the game's calls: tweens and sequences advance in
// the engine stand-in's frame loop (scaled time, or unscaled after SetUpdate(true)), change the real values
// (alpha, colour, scale, local position and rotation, anchored position, jump, any float), honour From, SetDelay,
// SetLoops (-1, Yoyo/Restart) and the called eases, and fire InsertCallback, OnComplete and OnStepComplete at
// their times; Kill, DOTween.Kill(target) and DOKill stop them. A tween whose target is destroyed stops itself.
// Only the members the scripts use; a tween nested in a sequence starts when the sequence reaches it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InSine, OutSine, InQuad, OutQuad, OutCubic, OutCirc, OutBack, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, LocalAxisAdd }

	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delayLeft;
		internal float elapsed;
		internal int loops = 1;
		internal int completedLoops;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool unscaled, killed, paused, started, reversed, inSequence, completeFired;
		internal TweenCallback onComplete, onStepComplete;

		internal abstract void Startup();
		internal abstract void Render(float position);

		internal void Stop(bool complete)
		{
			if (killed) return;
			if (complete)
			{
				if (!started) { started = true; Startup(); }
				Render(duration);
				if (onComplete != null) onComplete();
			}
			killed = true;
		}

		bool TargetDestroyed()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		internal bool Update(float dt)
		{
			if (killed) return false;
			if (paused) return true;
			if (TargetDestroyed()) { killed = true; return false; }
			if (delayLeft > 0)
			{
				delayLeft -= dt;
				if (delayLeft > 0) return true;
				dt = -delayLeft;
				delayLeft = 0;
			}
			if (!started) { started = true; Startup(); }
			elapsed += dt;
			while (true)
			{
				if (duration > 0 && elapsed < duration)
				{
					Render(reversed ? duration - elapsed : elapsed);
					return true;
				}
				float leftover = duration > 0 ? elapsed - duration : 0;
				Render(reversed ? 0 : duration);
				completedLoops++;
				if (onStepComplete != null) onStepComplete();
				if (killed) return false;
				if (loops >= 0 && completedLoops >= loops)
				{
					completeFired = true;
					if (onComplete != null) onComplete();
					killed = true;
					return false;
				}
				if (loopType == LoopType.Yoyo) reversed = !reversed;
				elapsed = leftover;
				if (duration <= 0) return true;
			}
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InQuad: return t * t;
				case Ease.OutCubic: { float u = 1 - t; return 1 - u * u * u; }
				case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
				case Ease.OutBounce:
					if (t < 1 / 2.75f) return 7.5625f * t * t;
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default: return t * (2 - t);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal bool isFrom;
		internal abstract void MakeFrom();
	}

	public class Tweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		T startValue, endValue;

		internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal Tweener(DOSetter<T> setter, T startValue, T endValue, float duration, Func<T, T, float, T> lerp)
			: this(() => startValue, setter, endValue, duration, lerp)
		{
		}

		internal override void MakeFrom()
		{
			isFrom = true;
			T current = getter();
			startValue = endValue;
			endValue = current;
			setter(startValue);
		}

		internal override void Startup() { if (!isFrom) startValue = getter(); }

		internal override void Render(float position)
		{
			float p = duration > 0 ? Mathf.Clamp01(position / duration) : 1f;
			setter(lerp(startValue, endValue, Evaluate(ease, p)));
		}
	}

	public class Sequence : Tween
	{
		class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		readonly List<Item> items = new List<Item>();
		float renderedTo = -1;

		public Sequence Insert(float atPosition, Tween t)
		{
			if (t == null) return this;
			t.inSequence = true;
			DOTween.active.Remove(t);
			items.Add(new Item { at = atPosition, tween = t });
			duration = Math.Max(duration, atPosition + t.delayLeft + t.duration * Math.Max(1, t.loops));
			return this;
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { at = atPosition, callback = callback });
			duration = Math.Max(duration, atPosition);
			return this;
		}

		internal override void Startup() { }

		internal override void Render(float position)
		{
			foreach (Item item in items.OrderBy(i => i.at).ToArray())
			{
				if (killed) return;
				if (item.callback != null)
				{
					if (!item.fired && position >= item.at && (item.at > renderedTo || item.at == 0))
					{
						item.fired = true;
						item.callback();
					}
					continue;
				}
				Tween t = item.tween;
				float local = position - item.at - t.delayLeft;
				if (local < 0 || t.killed) continue;
				if (!t.started) { t.started = true; t.Startup(); }
				// A nested tween here plays one pass with no loops, yoyo or OnStepComplete, unlike
				// DOTween, where a nested tween plays its loops inside the sequence.
				t.Render(Math.Min(local, t.duration));
				if (local >= t.duration && !t.completeFired)
				{
					t.completeFired = true;
					if (t.onComplete != null) t.onComplete();
				}
			}
			renderedTo = position;
		}
	}

	public static class DOTween
	{
		internal static List<Tween> active = new List<Tween>();
		static DOTweenComponent runner;

		internal static T Add<T>(T t, object target) where T : Tween
		{
			if (runner == null)
			{
				active.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenComponent>();
			}
			t.target = target;
			active.Add(t);
			return t;
		}

		internal static void UpdateAll()
		{
			foreach (Tween t in active.ToArray())
			{
				float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				if (!t.Update(dt)) active.Remove(t);
			}
		}

		public static Sequence Sequence() { return Add(new Sequence(), null); }

		public static Tweener<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new Tweener<float>(getter, setter, endValue, duration, Lerp), null);
		}

		public static Tweener<float> To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Add(new Tweener<float>(setter, startValue, endValue, duration, Lerp), null);
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			// Only tweens whose target is this exact object match, and ids are not supported,
			// whereas DOTween's Kill also matches a tween's id.
			Tween[] found = active.Where(t => ReferenceEquals(t.target, targetOrId) && !t.killed).ToArray();
			foreach (Tween t in found) t.Stop(complete);
			return found.Length;
		}

		internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.UpdateAll(); }
	}

	// As DOTween's, these accept a tween that was never made (null) and do nothing with it.
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Stop(complete); }
		public static void Pause(this Tween t) { if (t != null) t.paused = true; }
		public static bool IsPlaying(this Tween t) { return t != null && !t.killed && !t.paused; }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delayLeft = delay; return t; }
		public static T From<T>(this T t) where T : Tweener { t.MakeFrom(); return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Tweener<float> Float(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration)
		{
			return DOTween.Add(new Tweener<float>(g, s, end, duration, DOTween.Lerp), target);
		}

		static Tweener<Color> ColorTween(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float duration)
		{
			return DOTween.Add(new Tweener<Color>(g, s, end, duration, Color.Lerp), target);
		}

		static Tweener<Vector3> VectorTween(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration)
		{
			return DOTween.Add(new Tweener<Vector3>(g, s, end, duration, Vector3.LerpUnclamped), target);
		}

		static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

		public static Tweener<float> DOFade(this Graphic target, float endValue, float duration)
		{
			return Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
		}

		public static Tweener<float> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener<float> DOFade(this Material target, float endValue, float duration)
		{
			return Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
		}

		public static Tweener<Color> DOColor(this Graphic target, Color endValue, float duration)
		{
			return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener<Color> DOColor(this Material target, Color endValue, float duration)
		{
			return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return VectorTween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		/// <summary>
		/// The snapping argument is ignored here and in DOAnchorPos and DOJump, while DOTween
		/// rounds the values to whole numbers when it is true.
		/// </summary>
		public static Tweener<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return VectorTween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		public static Tweener<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(new Tweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
				(a, b, t) => a + (b - a) * t), target);
		}

		/// <summary>
		/// Here this is a 0-to-1 float tween with the start rotation read at the call, while
		/// DOTween returns a rotation tweener that reads the start when it begins, after any delay.
		/// </summary>
		public static Tweener<float> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Quaternion from = target.localRotation;
			if (mode == RotateMode.LocalAxisAdd)
			{
				float k = 0;
				return Float(target, () => k, v => { k = v; target.localRotation = from * Quaternion.Euler(endValue * v); }, 1f, duration);
			}
			Quaternion to = Quaternion.Euler(endValue);
			float f = 0;
			return Float(target, () => f, v => { f = v; target.localRotation = Quaternion.Lerp(from, to, v); }, 1f, duration);
		}

		/// <summary>
		/// DOTween returns a Sequence for this call, but this stub returns one float Tweener, reads
		/// the start position at the call and shapes the hops as |sin|.
		/// </summary>
		public static Tweener<float> DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			Vector3 start = target.position;
			float p = 0;
			return Float(target, () => p, v =>
			{
				p = v;
				float hop = (float)Math.Abs(Math.Sin(Math.PI * numJumps * v));
				target.position = Vector3.LerpUnclamped(start, endValue, v) + Vector3.up * jumpPower * hop;
			}, 1f, duration);
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}
