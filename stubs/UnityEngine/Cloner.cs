// Instantiate of the Unity stand-in: a deep copy of a hierarchy with its components' serialized fields, references
// inside the copy pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		public static Object Clone(Object original, KeyValuePair<Vector3, Quaternion>? place, bool intoScene)
		{
			if(Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if(source == null)
			{
				// An object that is neither a GameObject nor a component comes back as a fresh
				// instance with only its name set here, whereas Unity's Instantiate also copies
				// its serialized fields.
				Object copyOf = (Object)Activator.CreateInstance(original.GetType(), true);
				copyOf.name = original.name + "(Clone)";
				return copyOf;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if(pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			copy.name = source.name + "(Clone)";
			// Without a place, only position and scale are carried over and the rotation is not
			// copied here, whereas Unity's Instantiate gives the clone the original's rotation as
			// well.
			copy.transform.localPosition = source.transform.position;
			copy.transform.localScale = source.transform.lossyScale;
			if(place.HasValue)
			{
				copy.transform.localPosition = place.Value.Key;
				copy.transform.localEulerAngles = place.Value.Value.eulerAngles;
			}
			if(intoScene)
				Engine.AddToScene(copy);
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach(Component c in source.components)
			{
				if(c is Transform || c.destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach(Transform child in source.transform.children)
			{
				if(child.destroyed)
					continue;
				GameObject c = CopyTree(child.gameObject, map);
				c.transform.parentTransform = copy.transform;
				copy.transform.children.Add(c.transform);
			}
			return copy;
		}

		// Unity serializes public fields and [SerializeField] ones, of serializable types.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for(Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if(!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					if(!Serializable(f.FieldType))
						continue;
					yield return f;
				}
			}
		}

		private static bool Serializable(Type t)
		{
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if(t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			// A list of lists passes this check here, although Unity does not serialize nested
			// collections.
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsGenericType && !t.IsInterface;
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			foreach(FieldInfo f in SerializedFields(type))
				f.SetValue(to, Map(f.GetValue(from), map));
		}

		private static object Map(object value, Dictionary<object, object> map)
		{
			if(value == null || value is string || value.GetType().IsValueType)
				return value;
			object mapped;
			if(value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			if(value is Array)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++)
					copy.SetValue(Map(a.GetValue(i), map), i);
				return copy;
			}
			if(value is IList)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach(object o in (IList)value)
					list.Add(Map(o, map));
				return list;
			}
			object copyOf = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, copyOf, value.GetType(), map);
			return copyOf;
		}
	}
}
