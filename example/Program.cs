// Starts the game as the Unity player would: loads the scene (Assets/Main.txt, or the file or scene name given),
// runs frames and carries out the typed commands read from standard input.
using System;
using System.IO;
using UnityEngine;

class Program
{
	static void Main(string[] args)
	{
		string scene = null;
		if(args.Length > 0)
			scene = File.Exists(args[0]) ? args[0] : Path.Combine(Resources.AssetsRoot, args[0] + ".txt");
		Host.Start(scene);
		string line;
		while(!Host.quit && (line = Console.ReadLine()) != null)
			Console.Write(Host.Execute(line));
		if(!Host.quit)
			Host.Execute("quit");
	}
}
