// Stand-in for the servers of the absent services: the folder that holds their data, and the Facebook user that signs in.
using System;
using System.IO;
using System.Runtime.CompilerServices;

public static class ServiceFolder
{
	private static string path;
	private static string facebookUser;

	// The services folder: GAME_SERVICES, or ./services; made absolute and created when read.
	public static string Path
	{
		get
		{
			if (path == null)
			{
				string setting = Environment.GetEnvironmentVariable("GAME_SERVICES");
				path = System.IO.Path.GetFullPath(string.IsNullOrEmpty(setting) ? "services" : setting);
			}
			Directory.CreateDirectory(path);
			return path;
		}
		set
		{
			path = value == null ? null : System.IO.Path.GetFullPath(value);
		}
	}

	// The Facebook id that logs in: GAME_FB_USER; null means the first user of the users file.
	public static string FacebookUser
	{
		get
		{
			if (facebookUser != null)
			{
				return facebookUser;
			}
			string setting = Environment.GetEnvironmentVariable("GAME_FB_USER");
			return string.IsNullOrEmpty(setting) ? null : setting;
		}
		set
		{
			facebookUser = value;
		}
	}

	// A subfolder of the services folder, created on demand.
	internal static string Folder(string name)
	{
		string folder = System.IO.Path.Combine(Path, name);
		Directory.CreateDirectory(folder);
		return folder;
	}

	// A file shipped beside the stand-ins (stubs/<relativePath>), looked for upwards from the working, program and build folders.
	internal static string Shipped(string relativePath)
	{
		foreach (string start in new string[] {Directory.GetCurrentDirectory(), AppContext.BaseDirectory, BuildFolder()})
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = System.IO.Path.Combine(dir.FullName, "stubs", relativePath);
				if (File.Exists(candidate))
				{
					return candidate;
				}
			}
		}
		throw new FileNotFoundException("Shipped file not found: stubs/" + relativePath);
	}

	// The folder of this source file when it was built.
	private static string BuildFolder([CallerFilePath] string sourceFile = "")
	{
		return System.IO.Path.GetDirectoryName(sourceFile);
	}
}
