/*
 * The start: plays the game from TitleScene, or from a scene named on the command line, reading
 * typed commands one a line from standard input or from a file named on the command line.
 */
using System;
using System.IO;

namespace Dalsatix.Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "TitleScene";
			TextReader input = Console.In;
			bool echo = Console.IsInputRedirected;
			foreach (string arg in args) {
				if (File.Exists(arg)) {
					input = File.OpenText(arg);
					echo = true;
				} else {
					scene = arg;
				}
			}

			Session session = new Session(Console.Out);
			session.Start(scene);
			string line;
			while (!session.Quit && (line = input.ReadLine()) != null) {
				if (echo) {
					Console.WriteLine("> " + line);
				}
				if (!session.Run(line)) {
					break;
				}
			}
			if (session.Quit) {
				Console.WriteLine("quit");
			}
			return 0;
		}
	}
}
