// The start: does the engine's part and no more. Loads the first scene, then reads commands from
// standard input, one a line, and runs one frame (1/60 s of game time) after each:
//   wait S                  run frames for S seconds of game time
//   Method [args]           call the public method of that name on an active component, as a tap on a
//   Target.Method [args]    button does (Target: the GameObject's name or the component's class name)
//   show                    print the loaded scene's name and the text of every active Text and InputField
//                           and of every drawn TextMesh (hit numbers)
// At the end of input it quits.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public const string FIRST_SCENE = "Boot";

		public static int Main(string[] args)
		{
			Commands.realTime = true;
			Engine.LoadFirstScene(FIRST_SCENE);
			Commands.Frame();
			string line;
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line.Trim());
				Commands.Run(line);
				Commands.Frame();
			}
			Console.WriteLine(Engine.quitRequested ? "Quit" : "End of input");
			return 0;
		}
	}
}
