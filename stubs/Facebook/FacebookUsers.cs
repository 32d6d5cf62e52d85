// Stand-in for Facebook's user data (the sign-in service is absent): the users file in the services folder, seeded from users.sample.json.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

namespace Facebook
{
	internal static class FacebookUsers
	{
		internal static string Folder
		{
			get { return ServiceFolder.Folder("facebook"); }
		}

		private static string UsersFile
		{
			get { return Path.Combine(Folder, "users.json"); }
		}

		// Each user: id, name, friends (ids), score (a number or null), picture (a file name).
		internal static List<object> Load()
		{
			if (!File.Exists(UsersFile))
			{
				File.Copy(ServiceFolder.Shipped("Facebook/users.sample.json"), UsersFile);
			}
			List<object> users = Json.Deserialize(File.ReadAllText(UsersFile)) as List<object>;
			if (users == null)
			{
				throw new InvalidDataException("Not a list of users: " + UsersFile);
			}
			return users;
		}

		internal static void Save(List<object> users)
		{
			File.WriteAllText(UsersFile, Json.Serialize(users));
		}

		internal static Dictionary<string, object> Find(List<object> users, string id)
		{
			foreach (Dictionary<string, object> user in users)
			{
				if (user["id"].ToString() == id)
				{
					return user;
				}
			}
			return null;
		}

		// {"data": {"url": "file://..."}}, the picture file written when absent.
		internal static Dictionary<string, object> Picture(Dictionary<string, object> user)
		{
			string pictures = Path.Combine(Folder, "pictures");
			Directory.CreateDirectory(pictures);
			string file = Path.Combine(pictures, user["picture"].ToString());
			if (!File.Exists(file))
			{
				File.WriteAllBytes(file, UnityEngine.Placeholder.Png);
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["url"] = new Uri(file).AbsoluteUri;
			Dictionary<string, object> picture = new Dictionary<string, object>();
			picture["data"] = data;
			return picture;
		}

		// Appends one JSON line to a record file of the services folder; answers the line number.
		internal static int Record(string fileName, Dictionary<string, object> entry)
		{
			string file = Path.Combine(Folder, fileName);
			File.AppendAllText(file, Json.Serialize(entry) + "\n");
			return File.ReadAllLines(file).Length;
		}
	}
}
