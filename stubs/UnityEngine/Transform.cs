// Stand-in for the Unity engine: Transform and RectTransform (the object tree with local and world placement).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;
		private Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		internal void CopyFrom(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
			parentTr = other.parentTr;
			if(parentTr != null) { parentTr.children[parentTr.children.IndexOf(other)] = this; }
			children.AddRange(other.children);
			foreach(Transform child in children) { child.parentTr = this; }
		}

		//____________________________________________________________________ Tree

		public Transform parent { get { return parentTr; } set { SetParent(value); } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		// With worldPositionStays the world placement is kept, else the local values.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if(parent == parentTr) { return; }
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if(parentTr != null) { parentTr.children.Remove(this); }
			parentTr = parent;
			if(parent != null) { parent.children.Add(this); }
			if(worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ParentChanged(gameObject, wasActive);
		}

		// A descendant by name or path ("Panel/Button"), active or not.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach(string part in path.Split('/'))
			{
				Transform next = null;
				foreach(Transform child in t.children)
				{
					if(child.name == part) { next = child; break; }
				}
				if(next == null) { return null; }
				t = next;
			}
			return t;
		}

		//____________________________________________________________________ Placement

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return parentTr == null ? m_LocalPosition : parentTr.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTr == null ? m_LocalRotation : parentTr.rotation * m_LocalRotation; }
			set { m_LocalRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		/// <summary>
		/// Multiplies the scales axis by axis and ignores any rotation between the levels. Unity
		/// works from the world matrix, so the two differ when a child is turned inside an unevenly
		/// scaled parent. SetParent uses this same product to work out local scale.
		/// </summary>
		public Vector3 lossyScale { get { return parentTr == null ? m_LocalScale : Vector3.Scale(parentTr.lossyScale, m_LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }

		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if(dir != Vector3.zero) { rotation = Quaternion.LookRotation(dir, Vector3.up); }
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_AnchoredPosition = Vector2.zero;
		[SerializeField] private Vector2 m_SizeDelta = Vector2.zero;

		internal RectTransform() { }

		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		// Centred on the pivot, sized by sizeDelta (no layout is computed).
		public Rect rect { get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
