// Reads the game's data files (Assets/*.txt), which stand in for Unity's scenes and prefabs. The format is in the
// README: an object a line, indented two spaces a level; ".key = value" sets a property of the object; "+ Type"
// adds a component whose fields follow, indented under it or as name=value pairs on the same line;
// "Name : Prefabs/Tile" makes the object a copy of another file, overridden by what follows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Builds GameObject trees from the indented text files that take the place of scenes and
	/// prefabs. Read walks the lines with a stack of open objects and components, so the
	/// indentation picks each line's parent: a line under a component sets a field, a dot line sets
	/// a property, a plus line adds a component, and any other line makes an object, cloned from a
	/// prefab when it names one. Field values are parsed by ValueReader but assigned only after the
	/// whole file is read, so @ references can reach objects that appear further down. Convert
	/// turns each parsed value into the type of its field. LoadScene puts every root in the scene
	/// before any of them wakes.
	/// </summary>
	public static class Loader
	{
		private class Entry
		{
			public int indent;
			public GameObject go;
			public Component comp;
		}

		private class Assignment
		{
			public Component comp;
			public string field;
			public object value;
			public string file;
			public int line;
		}

		// A reference written @Path#Type, resolved once the whole file is read.
		private class Reference
		{
			public string path;
			public string type;
		}

		// {a, b} builds the type through its constructor of that many values; {name=a, other=b} sets its fields.
		private class Construct
		{
			public List<object> items;
			public List<string> names = new List<string>();
		}

		private class Bare
		{
			public string word;
		}

		private static Dictionary<string, Type> types;

		// Loads a scene: its top-level objects enter the scene and wake, in file order.
		public static List<GameObject> LoadScene(string file)
		{
			List<GameObject> roots = Read(file);
			foreach(GameObject go in roots)
			{
				Engine.SetInScene(go, true);
				Engine.roots.Add(go.transform);
			}
			Application.loadedLevelName = Path.GetFileNameWithoutExtension(file);
			foreach(GameObject go in roots)
				Engine.Wake(go);
			return roots;
		}

		internal static GameObject LoadPrefab(string file)
		{
			List<GameObject> roots = Read(file);
			if(roots.Count != 1)
				throw new FormatException(file + ": a prefab has one top-level object");
			return roots[0];
		}

		private static List<GameObject> Read(string file)
		{
			List<GameObject> roots = new List<GameObject>();
			List<Entry> stack = new List<Entry>();
			List<Assignment> assignments = new List<Assignment>();
			HashSet<GameObject> copies = new HashSet<GameObject>();
			string[] lines = File.ReadAllLines(file);
			for(int n = 0; n < lines.Length; n++)
			{
				string raw = lines[n].TrimEnd();
				string text = raw.TrimStart(' ');
				if(text.Length == 0 || text.StartsWith("//"))
					continue;
				int indent = (raw.Length - text.Length) / 2;
				while(stack.Count > 0 && stack[stack.Count - 1].indent >= indent)
					stack.RemoveAt(stack.Count - 1);
				Entry top = stack.Count > 0 ? stack[stack.Count - 1] : null;
				string where = file + ":" + (n + 1);
				if(top != null && top.comp != null)
				{
					int eq = text.IndexOf('=');
					if(eq < 0)
						throw new FormatException(where + ": a field line is name = value");
					assignments.Add(new Assignment { comp = top.comp, field = text.Substring(0, eq).Trim(), value = new ValueReader(text.Substring(eq + 1), where).ReadAll(), file = file, line = n + 1 });
					continue;
				}
				if(text.StartsWith("."))
				{
					int eq = text.IndexOf('=');
					SetProperty(top.go, text.Substring(1, eq - 1).Trim(), new ValueReader(text.Substring(eq + 1), where).ReadAll(), where);
					continue;
				}
				if(text.StartsWith("+ "))
				{
					ValueReader r = new ValueReader(text.Substring(2), where);
					string typeName = r.Word();
					Type type = FindType(typeName, where);
					Component comp = copies.Contains(top.go) ? top.go.GetComponent(type) : null;
					if(comp == null || comp.GetType() != type)
						comp = type == typeof(Transform) ? top.go.transform : AddDetached(top.go, type);
					while(!r.AtEnd())
					{
						string field = r.Word();
						r.Expect('=');
						assignments.Add(new Assignment { comp = comp, field = field, value = r.Value(), file = file, line = n + 1 });
					}
					stack.Add(new Entry { indent = indent, go = top.go, comp = comp });
					continue;
				}
				string name = text;
				string source = null;
				int colon = text.IndexOf(" : ");
				if(colon >= 0)
				{
					name = text.Substring(0, colon);
					source = text.Substring(colon + 3).Trim();
				}
				GameObject go = null;
				if(top != null && copies.Contains(top.go) && source == null)
				{
					Transform existing = top.go.transform.Find(name);
					if(existing != null)
						go = existing.gameObject;
				}
				if(go == null)
				{
					if(source != null)
					{
						GameObject prefab = Resources.Asset(source, typeof(GameObject)) as GameObject;
						if(prefab == null)
							throw new FormatException(where + ": no file " + source);
						go = (GameObject)Cloner.Clone(prefab, null, false);
						foreach(GameObject g in go.transform.Subtree())
							copies.Add(g);
					}
					else
						go = new GameObject(name, false);
					go.name = name;
					if(top == null)
						roots.Add(go);
					else
					{
						go.transform.parentTransform = top.go.transform;
						top.go.transform.children.Add(go.transform);
					}
				}
				stack.Add(new Entry { indent = indent, go = go });
			}
			foreach(Assignment a in assignments)
				Assign(a, roots);
			return roots;
		}

		private static Component AddDetached(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			return c;
		}

		private static void SetProperty(GameObject go, string key, object value, string where)
		{
			switch(key)
			{
			case "tag": go.tag = (string)Convert(value, typeof(string), null, where); break;
			case "layer": go.layer = (int)Convert(value, typeof(int), null, where); break;
			case "active": go.active = (bool)Convert(value, typeof(bool), null, where); break;
			case "position": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), null, where); break;
			case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3), null, where); break;
			case "rotation": go.transform.localEulerAngles = (Vector3)Convert(value, typeof(Vector3), null, where); break;
			default: throw new FormatException(where + ": unknown property ." + key);
			}
		}

		private static void Assign(Assignment a, List<GameObject> roots)
		{
			string where = a.file + ":" + a.line;
			Type t = a.comp.GetType();
			for(; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(a.field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if(f != null)
				{
					f.SetValue(a.comp, Convert(a.value, f.FieldType, roots, where));
					return;
				}
				PropertyInfo p = t.GetProperty(a.field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if(p != null && p.CanWrite)
				{
					p.SetValue(a.comp, Convert(a.value, p.PropertyType, roots, where));
					return;
				}
			}
			throw new FormatException(where + ": " + a.comp.GetType().Name + " has no field " + a.field);
		}

		internal static Type FindType(string name, string where)
		{
			if(types == null)
			{
				types = new Dictionary<string, Type>();
				foreach(Type t in typeof(Loader).Assembly.GetTypes())
					if(!t.IsNested && !types.ContainsKey(t.Name))
						types[t.Name] = t;
			}
			Type found;
			if(!types.TryGetValue(name, out found))
				throw new FormatException(where + ": no type " + name);
			return found;
		}

		private static object Convert(object value, Type type, List<GameObject> roots, string where)
		{
			if(value == null)
				return null;
			if(value is Reference)
				return Resolve((Reference)value, type, roots, where);
			if(value is Construct)
			{
				List<object> items = ((Construct)value).items;
				List<string> names = ((Construct)value).names;
				if(names.Count > 0)
				{
					object made = Activator.CreateInstance(type, true);
					for(int i = 0; i < names.Count; i++)
					{
						FieldInfo f = type.GetField(names[i]);
						if(f == null)
							throw new FormatException(where + ": " + type.Name + " has no field " + names[i]);
						f.SetValue(made, Convert(items[i], f.FieldType, roots, where));
					}
					return made;
				}
				foreach(ConstructorInfo c in type.GetConstructors())
				{
					ParameterInfo[] ps = c.GetParameters();
					if(ps.Length != items.Count)
						continue;
					object[] args = new object[ps.Length];
					for(int i = 0; i < ps.Length; i++)
						args[i] = Convert(items[i], ps[i].ParameterType, roots, where);
					return c.Invoke(args);
				}
				throw new FormatException(where + ": " + type.Name + " has no constructor of " + items.Count + " values");
			}
			if(value is List<object> && !(type.IsValueType))
			{
				List<object> items = (List<object>)value;
				if(type.IsArray)
				{
					Array a = Array.CreateInstance(type.GetElementType(), items.Count);
					for(int i = 0; i < items.Count; i++)
						a.SetValue(Convert(items[i], type.GetElementType(), roots, where), i);
					return a;
				}
				IList list = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach(object o in items)
					list.Add(Convert(o, element, roots, where));
				return list;
			}
			if(value is List<object>)
			{
				List<float> f = ((List<object>)value).Select(o => System.Convert.ToSingle(o, CultureInfo.InvariantCulture)).ToList();
				while(f.Count < 4)
					f.Add(f.Count == 3 ? 1f : 0f);
				if(type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
				if(type == typeof(Vector2)) return new Vector2(f[0], f[1]);
				if(type == typeof(Color)) return new Color(f[0], f[1], f[2], f[3]);
				if(type == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
				throw new FormatException(where + ": a list of numbers is no " + type.Name);
			}
			if(value is Bare)
			{
				string word = ((Bare)value).word;
				if(type.IsEnum)
					return Enum.Parse(type, word.Substring(word.LastIndexOf('.') + 1));
				if(type == typeof(string))
					return word;
				throw new FormatException(where + ": " + word + " is no " + type.Name);
			}
			if(type.IsEnum)
				return Enum.ToObject(type, value);
			return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
		}

		private static object Asset(string path, Type type, string where)
		{
			Object asset = Resources.Asset(path, typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
			if(asset == null)
				throw new FormatException(where + ": no asset " + path);
			if(typeof(Component).IsAssignableFrom(type))
				return ((GameObject)asset).GetComponent(type);
			return asset;
		}

		private static object Resolve(Reference r, Type type, List<GameObject> roots, string where)
		{
			if(r.path.StartsWith("$"))
				return Asset(r.path.Substring(1), type, where);
			string[] parts = r.path.Split('/');
			GameObject go = roots.FirstOrDefault(g => g.name == parts[0]);
			if(go != null && parts.Length > 1)
			{
				Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
				go = t == null ? null : t.gameObject;
			}
			if(go == null)
				throw new FormatException(where + ": no object @" + r.path);
			if(r.type != null)
				return go.GetComponent(FindType(r.type, where));
			if(type == typeof(GameObject) || type == typeof(Object))
				return go;
			Component c = go.GetComponent(type);
			if(c == null)
				throw new FormatException(where + ": @" + r.path + " has no " + type.Name);
			return c;
		}

		// Reads the values of a data line.
		private class ValueReader
		{
			private string s;
			private int i;
			private string where;

			public ValueReader(string s, string where)
			{
				this.s = s;
				this.where = where;
			}

			private void Skip()
			{
				while(i < s.Length && s[i] == ' ')
					i++;
			}

			public bool AtEnd()
			{
				Skip();
				return i >= s.Length;
			}

			public void Expect(char c)
			{
				Skip();
				if(i >= s.Length || s[i] != c)
					throw new FormatException(where + ": expected " + c);
				i++;
			}

			public string Word()
			{
				Skip();
				int start = i;
				while(i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.' || s[i] == '-'))
					i++;
				if(i == start)
					throw new FormatException(where + ": expected a name");
				return s.Substring(start, i - start);
			}

			private bool Named()
			{
				Skip();
				return NamedAt(i);
			}

			// Whether a "name=" pair starts at j, after spaces.
			private bool NamedAt(int j)
			{
				while(j < s.Length && s[j] == ' ')
					j++;
				int start = j;
				while(j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_'))
					j++;
				int end = j;
				while(j < s.Length && s[j] == ' ')
					j++;
				return end > start && j < s.Length && s[j] == '=';
			}

			public object ReadAll()
			{
				object v = Value();
				if(!AtEnd())
					throw new FormatException(where + ": unexpected " + s.Substring(i));
				return v;
			}

			public object Value()
			{
				Skip();
				if(i >= s.Length)
					throw new FormatException(where + ": expected a value");
				char c = s[i];
				if(c == '"')
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					for(i++; i < s.Length && s[i] != '"'; i++)
					{
						if(s[i] == '\\' && i + 1 < s.Length)
						{
							i++;
							sb.Append(s[i] == 'n' ? '\n' : s[i]);
						}
						else
							sb.Append(s[i]);
					}
					i++;
					return sb.ToString();
				}
				if(c == '(' || c == '[' || c == '{')
				{
					char close = c == '(' ? ')' : c == '[' ? ']' : '}';
					i++;
					List<object> items = new List<object>();
					List<string> names = new List<string>();
					Skip();
					if(i < s.Length && s[i] == close)
						i++;
					else
					{
						while(true)
						{
							if(c == '{' && Named())
							{
								names.Add(Word());
								Expect('=');
							}
							items.Add(Value());
							Skip();
							if(i < s.Length && s[i] == ',')
							{
								i++;
								continue;
							}
							Expect(close);
							break;
						}
					}
					if(c == '{')
						return new Construct { items = items, names = names };
					return items;
				}
				if(c == '@' || c == '$')
				{
					int start = i + (c == '@' ? 1 : 0);
					while(i < s.Length && s[i] != ',' && s[i] != ']' && s[i] != '}' && s[i] != ')' && !(s[i] == ' ' && NamedAt(i)))
						i++;
					string path = s.Substring(start, i - start).Trim();
					string type = null;
					int hash = path.IndexOf('#');
					if(hash >= 0)
					{
						type = path.Substring(hash + 1);
						path = path.Substring(0, hash);
					}
					return new Reference { path = path, type = type };
				}
				string w = Word();
				if(w == "true" || w == "false")
					return w == "true";
				if(w == "null")
					return null;
				if(char.IsDigit(w[0]) || w[0] == '-' || w[0] == '.')
				{
					if(w.IndexOf('.') >= 0 || w.IndexOf('e') >= 0)
						return double.Parse(w, CultureInfo.InvariantCulture);
					return long.Parse(w, CultureInfo.InvariantCulture);
				}
				return new Bare { word = w };
			}
		}
	}
}
