// Stand-in for UnityEngine.GameObject (the Unity engine is absent): components, activation, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool inScene;
		private Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool addToScene)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			if(addToScene)
			{
				inScene = true;
				Engine.roots.Add(ownTransform);
			}
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if(destroyed)
					return false;
				for(Transform t = ownTransform; t != null; t = t.parentTransform)
					if(!t.owner.active)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if(active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if(inScene && activeInHierarchy)
				Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach(Component c in components)
				if(!c.destroyed && c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
				if(!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach(Component c in components)
				if(!c.destroyed && c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach(GameObject go in ownTransform.Subtree())
				if(includeInactive || go.activeInHierarchy)
					list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>
		/// A plain string comparison, so a tag that was never defined just gives false here, unlike
		/// Unity, which reports an error for it.
		/// </summary>
		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(Component c in components.ToArray())
			{
				if(c.destroyed || !(c is MonoBehaviour))
					continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName);
				if(m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				Messages.Invoke(c, m, ps.Length == 0 ? null : new object[] { Messages.Convert(value, ps[0].ParameterType) });
			}
			// A missing receiver is logged only as an ordinary message here, unlike Unity, which
			// logs it as an error.
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				bool match = true;
				for(int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parentTransform;
					match = t != null && t.owner.name == parts[i];
				}
				if(match && (!name.StartsWith("/") || t.parentTransform == null))
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null here, and an empty array in FindGameObjectsWithTag,
		/// unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach(GameObject go in Engine.SceneObjects())
				if(go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach(GameObject go in Engine.SceneObjects())
				if(go.tag == tag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
