// Stand-in for the Parse SDK's ParseFile (the game's server is absent): bytes kept in a file of the services folder behind a file:// Url.
using System;
using System.IO;

namespace Parse
{
	public class ParseFile
	{
		private byte[] data;

		public string Name { get; private set; }

		// Null until an object holding the file is saved.
		public Uri Url { get; private set; }

		public ParseFile(string name, byte[] data)
		{
			Name = name;
			this.data = data;
		}

		internal ParseFile(string name, Uri url)
		{
			Name = name;
			Url = url;
		}

		// Writes the bytes into services/parse/files the first time.
		internal void Write()
		{
			if (Url != null)
			{
				return;
			}
			string file = Path.Combine(ServiceFolder.Folder(Path.Combine("parse", "files")), Guid.NewGuid().ToString("N") + "-" + Name);
			File.WriteAllBytes(file, data);
			Url = new Uri(file);
			data = null;
		}
	}
}
