using System;
using System.IO;

namespace Example
{
	/// <summary>
	/// dotnet run --project example [FILE]: starts the game and runs typed commands, one a line, from FILE or
	/// standard input.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			bool echo = args.Length > 0 || Console.IsInputRedirected;
			Console.Write(GameConsole.Boot());
			string line;
			while (!GameConsole.Ended && (line = input.ReadLine()) != null)
			{
				if (echo && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
				{
					Console.WriteLine("> " + line.Trim());
				}
				Console.Write(GameConsole.Execute(line));
			}
			Console.Write(GameConsole.Quit());
		}
	}
}
