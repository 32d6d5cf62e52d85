// Stand-in for the Parse SDK's ParseObject (the game's server is absent): kept as services/parse/<Class>/<objectId>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly string className;
		private string objectId;

		public ParseObject(string className)
		{
			this.className = className;
		}

		// Values: strings, numbers, bools and ParseFiles.
		public object this[string key]
		{
			get { return values[key]; }
			set { values[key] = value; }
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			object value;
			if (values.TryGetValue(key, out value) && value is T)
			{
				result = (T)value;
				return true;
			}
			result = default(T);
			return false;
		}

		public void Remove(string key)
		{
			values.Remove(key);
		}

		// Already completed: faulted when the object could not be written.
		public Task SaveAsync()
		{
			// The file is written at once on the calling thread here, whereas the Parse SDK saves
			// over the network and completes the task later.
			try
			{
				Write();
				return Task.CompletedTask;
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className, new Dictionary<string, object>());
		}

		private static string ClassFolder(string className)
		{
			return ServiceFolder.Folder(Path.Combine("parse", className));
		}

		// Writes the object's file, and the bytes of any ParseFile it holds.
		internal void Write()
		{
			JsonObject data = new JsonObject();
			foreach (KeyValuePair<string, object> pair in values)
			{
				object value = pair.Value;
				if (value is ParseFile)
				{
					ParseFile file = (ParseFile)value;
					file.Write();
					data[pair.Key] = new JsonObject {["__type"] = "File", ["name"] = file.Name, ["url"] = file.Url.AbsoluteUri};
				}
				else if (value == null || value is string || value is bool || value is int || value is long || value is float || value is double)
				{
					data[pair.Key] = JsonSerializer.SerializeToNode(value);
				}
				else
				{
					// Lists, dictionaries, dates, geo points and other ParseObjects, which Parse
					// can store, make the save fail here.
					throw new ArgumentException("Parse cannot store a " + value.GetType().Name + " (" + pair.Key + ")");
				}
			}
			if (objectId == null)
			{
				objectId = Guid.NewGuid().ToString("N").Substring(0, 10);
			}
			JsonObject root = new JsonObject {["className"] = className, ["objectId"] = objectId, ["data"] = data};
			File.WriteAllText(Path.Combine(ClassFolder(className), objectId + ".json"), root.ToJsonString(new JsonSerializerOptions {WriteIndented = true}));
		}

		// Every stored object of a class, in the order of their file names.
		internal static List<ParseObject> LoadAll(string className)
		{
			List<ParseObject> found = new List<ParseObject>();
			string[] files = Directory.GetFiles(ClassFolder(className), "*.json");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
				{
					ParseObject loaded = className == ParseUser.UserClass ? new ParseUser() : new ParseObject(className);
					loaded.objectId = document.RootElement.GetProperty("objectId").GetString();
					foreach (JsonProperty property in document.RootElement.GetProperty("data").EnumerateObject())
					{
						loaded.values[property.Name] = Read(property.Value);
					}
					found.Add(loaded);
				}
			}
			return found;
		}

		private static object Read(JsonElement element)
		{
			long whole;
			switch (element.ValueKind)
			{
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Object:
					return new ParseFile(element.GetProperty("name").GetString(), new Uri(element.GetProperty("url").GetString()));
				default:
					return null;
			}
		}
	}
}
