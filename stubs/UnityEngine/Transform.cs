// Plain stand-in for Unity's Transform and RectTransform: the hierarchy and local/world position, rotation and
// scale with real maths. RectTransform keeps its anchored values as plain state (no layout is computed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPositionField;
		internal Quaternion localRotationField = Quaternion.identity;
		internal Vector3 localScaleField = Vector3.one;
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Matches only a direct child's exact name; Unity's lookup also takes a slash-separated
		/// path down to deeper children.
		/// </summary>
		public Transform FindChild(string n) { return children.FirstOrDefault(c => c.name == n); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			List<GameObject> before = Engine.ActiveSubtree(gameObject);
			SetParentSilently(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parentField == null ? Vector3.one : parentField.lossyScale;
				localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ApplyActivation(gameObject, before);
		}

		static float Div(float a, float b) { return Math.Abs(b) < 1e-8f ? a : a / b; }

		internal void SetParentSilently(Transform p)
		{
			if (parentField != null) parentField.children.Remove(this);
			parentField = p;
			if (p != null) p.children.Add(this);
		}

		public void SetAsLastSibling()
		{
			if (parentField == null) return;
			parentField.children.Remove(this);
			parentField.children.Add(this);
		}

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
		public Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }

		public Vector3 position
		{
			get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
			set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 dir = target - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulers) { localRotationField = localRotationField * Quaternion.Euler(eulers); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Plain state: setting it does not move localPosition or position, whereas in Unity the
		/// anchored position and the local position are tied through the anchors and pivot.
		/// </summary>
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 anchorMin;
		public Vector2 anchorMax = Vector2.one;
	}
}
