// Stand-in for UnityEngine.Resources (the Unity engine is absent): prefab text files and placeholder images under
// Assets/Resources, loaded once and kept.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		private static string assetsRoot;

		// The Assets folder: the GAME_ASSETS setting, else the nearest Assets folder above the working directory
		// or the program.
		public static string AssetsRoot
		{
			get
			{
				if(assetsRoot == null)
					assetsRoot = Environment.GetEnvironmentVariable("GAME_ASSETS") ?? Search(Environment.CurrentDirectory) ?? Search(AppContext.BaseDirectory);
				return assetsRoot;
			}
			set { assetsRoot = value; }
		}

		private static string Search(string dir)
		{
			for(DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if(File.Exists(Path.Combine(d.FullName, "Assets", "Main.txt")))
					return Path.Combine(d.FullName, "Assets");
			return null;
		}

		internal static void Clear()
		{
			loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Asset("Resources/" + path, null);
		}

		public static Object Load(string path, Type type)
		{
			return Asset("Resources/" + path, type);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Asset("Resources/" + path, typeof(T)) as T;
		}

		// An asset by its path under Assets, without extension: a prefab (.txt) or an image (.png) as a Sprite or
		// a Texture2D.
		internal static Object Asset(string path, Type type)
		{
			string asked = (type == null ? "" : type.Name) + "?" + path;
			Object found;
			if(loaded.TryGetValue(asked, out found))
				return found;
			string file = Path.Combine(AssetsRoot, path);
			string other = null;
			if(Directory.Exists(Path.GetDirectoryName(file)))
				foreach(string f in Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*"))
					if(Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file) && !f.EndsWith(".txt"))
						other = f;
			bool asset = type != null && type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type);
			if(!asset && File.Exists(file + ".txt"))
				type = typeof(GameObject);
			else if(other == null)
				return null;
			else if(!asset)
				type = other.EndsWith(".png") ? typeof(Sprite) : typeof(Object);
			else if(type == typeof(Texture))
				type = typeof(Texture2D);
			string key = type.Name + ":" + path;
			if(loaded.TryGetValue(key, out found))
				return loaded[asked] = found;
			if(type == typeof(GameObject))
				found = Loader.LoadPrefab(file + ".txt");
			else if(type == typeof(Texture2D))
			{
				Texture2D t = new Texture2D(1, 1);
				t.LoadImage(File.ReadAllBytes(other));
				found = t;
			}
			else
				found = (Object)Activator.CreateInstance(type, true);
			found.name = Path.GetFileName(path);
			loaded[key] = found;
			return loaded[asked] = found;
		}
	}
}
