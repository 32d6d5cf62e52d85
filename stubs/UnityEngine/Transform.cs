// Stand-in for UnityEngine.Transform (the Unity engine is absent): parents, sibling order, positions and scales.
// Rotation is kept as euler angles and does not move children: nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while(t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for(Transform p = parentTransform; p != null; p = p.parentTransform)
					s = Vector3.Scale(s, p.localScale);
				return s;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles); }
			set { eulerAngles = value.eulerAngles; }
		}

		public Quaternion localRotation
		{
			get { return Quaternion.Euler(localEulerAngles); }
			set { localEulerAngles = value.eulerAngles; }
		}

		public Vector3 eulerAngles
		{
			get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			// Only scale and position apply here; Unity also rotates the point by the transform's
			// rotation.
			return position + Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return Vector3.InverseScale(p - position, lossyScale);
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return new Matrix4x4(position, lossyScale); }
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if(newParent == parentTransform)
				return;
			Vector3 pos = position;
			Vector3 scale = lossyScale;
			bool was = owner.activeInHierarchy;
			Detach();
			parentTransform = newParent;
			if(newParent != null)
			{
				newParent.children.Add(this);
				if(owner.inScene != newParent.owner.inScene)
					Engine.SetInScene(owner, newParent.owner.inScene);
			}
			else if(owner.inScene)
				Engine.roots.Add(this);
			if(worldPositionStays)
			{
				position = pos;
				localScale = newParent == null ? scale : Vector3.InverseScale(scale, newParent.lossyScale);
			}
			Engine.ActiveChanged(owner, was);
		}

		internal void Detach()
		{
			if(parentTransform != null)
				parentTransform.children.Remove(this);
			else
				Engine.roots.Remove(this);
			parentTransform = null;
		}

		internal List<Transform> Siblings()
		{
			return parentTransform != null ? parentTransform.children : Engine.roots;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach(string part in path.Split('/'))
			{
				Transform next = null;
				foreach(Transform c in t.children)
				{
					if(!c.destroyed && c.owner.name == part)
					{
						next = c;
						break;
					}
				}
				if(next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public bool IsChildOf(Transform other)
		{
			for(Transform t = this; t != null; t = t.parentTransform)
				if(t == other)
					return true;
			return false;
		}

		public int GetSiblingIndex()
		{
			return Siblings().IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = Siblings();
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void Translate(Vector3 delta)
		{
			position = position + delta;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		// This object and all its descendants, depth first in sibling order.
		internal IEnumerable<GameObject> Subtree()
		{
			yield return owner;
			foreach(Transform c in children.ToArray())
				foreach(GameObject go in c.Subtree())
					yield return go;
		}
	}
}
