// What the Unity player does for the game (the Unity engine is absent): starts a scene, runs frames at a fixed step,
// and carries out the typed commands that stand in for a player's touches and the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		// A step that binary floats hold exactly, so that game time adds up without rounding.
		public static float frameTime = 1f / 32f;
		public static bool quit;

		// Starts the scene file (Assets/Main.txt when none is named) with PlayerPrefs read from their file.
		public static void Start(string scene = null)
		{
			Engine.Reset();
			quit = false;
			string seed = Environment.GetEnvironmentVariable("GAME_SEED");
			Random.InitState(seed != null ? int.Parse(seed, CultureInfo.InvariantCulture) : Environment.TickCount);
			PlayerPrefs.Reload();
			Loader.LoadScene(scene ?? Path.Combine(Resources.AssetsRoot, "Main.txt"));
			Frames(1);
		}

		public static void Frames(int count)
		{
			for(int i = 0; i < count; i++)
				Engine.Step(frameTime);
		}

		public static void Wait(float seconds)
		{
			Frames(Math.Max(1, (int)Math.Ceiling(seconds / frameTime - 1e-4)));
		}

		// Carries out one typed command and gives back what it prints.
		public static string Execute(string line)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0)
				return "";
			string rest = line.Trim().Substring(w[0].Length).Trim();
			switch(w[0])
			{
			case "click":
				GameObject target = Find(rest);
				if(target == null)
					return "no active object " + rest + "\n";
				BoxCollider box = target.GetComponent<BoxCollider>();
				if(box != null && !box.enabled)
					return rest + " does not take clicks\n";
				Deliver(target, "OnClick", null, SendMessageOptions.DontRequireReceiver);
				Engine.DestroyDue();
				Frames(1);
				return "";
			case "swipe":
				Input.Press(Cell(w[1], w[2]));
				Frames(1);
				Input.mousePosition = Cell(w[3], w[4]);
				Frames(2);
				Input.Release();
				Frames(1);
				return "";
			case "tap":
				Input.Press(Cell(w[1], w[2]));
				Frames(1);
				Input.Release();
				Frames(1);
				return "";
			case "wait":
				Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
				return "";
			case "tilt":
				Input.deviceOrientation = w[1] == "landscape" ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
				Frames(2);
				return "";
			case "send":
				return Send(rest.Split(' '));
			case "show":
				return Show(rest);
			case "board":
				return Board();
			case "quit":
				PlayerPrefs.Save();
				quit = true;
				return "";
			}
			return "unknown command " + w[0] + "\n";
		}

		// send PATH METHOD [ARG]: the path may hold spaces, so the method is the last word but one when an
		// argument follows and the object is found, else the last word.
		private static string Send(string[] parts)
		{
			for(int argCount = 1; argCount >= 0; argCount--)
			{
				if(parts.Length < 2 + argCount)
					continue;
				string path = string.Join(" ", parts, 0, parts.Length - 1 - argCount);
				GameObject go = Find(path);
				if(go == null)
					continue;
				Deliver(go, parts[parts.Length - 1 - argCount], argCount == 1 ? parts[parts.Length - 1] : null, SendMessageOptions.RequireReceiver);
				Engine.DestroyDue();
				Frames(1);
				return "";
			}
			return "no active object for " + string.Join(" ", parts) + "\n";
		}

		// Sends the message with the guard that the engine puts around every script call.
		private static void Deliver(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			try
			{
				go.SendMessage(methodName, value, options);
			}
			catch(Exception e)
			{
				Engine.Report(e);
			}
		}

		private static Vector3 Cell(string x, string y)
		{
			return new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0f);
		}

		internal static string PathOf(GameObject go)
		{
			string path = go.name;
			for(Transform t = go.transform.parentTransform; t != null; t = t.parentTransform)
				path = t.owner.name + "/" + path;
			return path;
		}

		// The active object whose path ends with the given one.
		public static GameObject Find(string path)
		{
			path = path.Trim('/');
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(!go.activeInHierarchy)
					continue;
				string p = PathOf(go);
				if(p == path || p.EndsWith("/" + path))
					return go;
			}
			return null;
		}

		// The active objects under the path, as a screen shows them.
		public static string Show(string path)
		{
			StringBuilder sb = new StringBuilder();
			if(path.Length > 0)
			{
				GameObject go = Find(path);
				if(go == null)
					return "no active object " + path + "\n";
				Show(go, 0, sb);
			}
			else
				foreach(Transform t in Engine.roots.ToArray())
					if(t.owner.activeInHierarchy)
						Show(t.owner, 0, sb);
			return sb.ToString();
		}

		private static void Show(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(go.name);
			foreach(Component c in go.components)
			{
				string text = c.ShowText();
				if(text != null)
					sb.Append(' ').Append(text);
			}
			sb.Append('\n');
			foreach(Transform child in go.transform.children.ToArray())
				if(child.owner.active && !child.destroyed)
					Show(child.owner, depth + 1, sb);
		}

		// What the game camera sees of the 9x9 board: the sprite of the tile at each cell, top row first,
		// and the cover over it in brackets.
		public static string Board()
		{
			string[,] tiles = new string[9, 9];
			string[,] covers = new string[9, 9];
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(!go.activeInHierarchy || (go.tag != "Tile" && go.tag != "ClearTile"))
					continue;
				Vector3 p = go.transform.position;
				int x = (int)Math.Round(p.x), y = (int)Math.Round(p.y);
				if(x < 0 || x > 8 || y < 0 || y > 8 || Math.Abs(p.x - x) > 0.1f || Math.Abs(p.y - y) > 0.1f)
					continue;
				SpriteRenderer r = go.GetComponent<SpriteRenderer>();
				string sprite = r != null && r.enabled && r.sprite != null ? r.sprite.name : "?";
				if(go.tag == "Tile")
					tiles[x, y] = sprite;
				else
					covers[x, y] = sprite;
			}
			StringBuilder sb = new StringBuilder();
			for(int y = 8; y >= 0; y--)
			{
				List<string> row = new List<string>();
				for(int x = 0; x < 9; x++)
					row.Add((tiles[x, y] ?? ".") + (covers[x, y] != null ? "[" + covers[x, y] + "]" : ""));
				sb.Append(y).Append(": ").Append(string.Join(" ", row)).Append('\n');
			}
			return sb.ToString();
		}
	}
}
